using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.PostProcess
{
    /// <summary>
    /// Full-screen post-effect. It copies the back buffer, runs it through the light scattering
    /// shader into a render target, and draws the result back over the whole screen.
    /// </summary>
    public class LightScatteringComponent : DrawableGameComponent
    {
        #region Variables

        /// <summary>
        /// Used both for the full-screen pass through the shader and for the final copy back to the
        /// screen.
        /// </summary>
        SpriteBatch spriteBatch;

        /// <summary>
        /// This are effects that serve for light scattering.
        /// </summary>
        public Effect lightScatteringEffect;

        /// <summary>
        /// Texture between lightScatteringEffect phases.
        /// </summary>
        ResolveTexture2D resolveTarget;

        /// <summary>
        /// Render target the light scattering effect draws into.
        /// </summary>
        RenderTarget2D renderTarget1;

        /// <summary>
        /// Held and exposed through Settings, but Draw() never reads it.
        /// </summary>
        private BloomSettings settings = BloomSettings.PresetSettings[3];
        #endregion

        #region Accessors
        /// <summary>
        /// Stores the bloom settings; nothing in this component reads them.
        /// </summary>
        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Standard xna constructor.
        /// </summary>
        /// <param name="game"> Access to the Game.</param>
        public LightScatteringComponent(Game game)
            : base(game)
        {
            // The check runs after base(game) has already received the game.
            if (game == null)
                throw new ArgumentNullException("Game is null");

            // This component will be drawn, and we want to draw it after the 3d component.
            DrawOrder = 2;
            // DrawOrder 2 places this after components with lower values, so the back buffer it
            // copies already holds the scene.
            UpdateOrder = 5;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Everything is created here, so Draw() must not run before LoadContent().
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            
            // Now load the Effects
            lightScatteringEffect = Game.Content.Load<Effect>("PostProcess/VolumetricLightScattering");

            // Create two textures that are the width and height of the current viewport/backbuffer. 
            // One is used as the source resolve target, and the other will be used as the render target.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            // Both textures take the back buffer size, so the full-screen copies match pixel for
            // pixel. A change of resolution needs them to be created again.
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            // The texture resolved from the back buffer uses the back buffer format.
            resolveTarget = new ResolveTexture2D(GraphicsDevice, width, height, 1, format);
            // The render target uses the display mode format and the back buffer multisampling,
            // set in CloneRenderTarget.
            renderTarget1 = CloneRenderTarget(GraphicsDevice, 1);
        }

        /// <summary>
        /// This function is used to generate a whole new render target for the light scattering effect.
        /// </summary>
        /// <param name="device"> Access to device variables</param>
        /// <param name="numberLevels"> the number of levels.</param>
        /// <returns></returns>
        RenderTarget2D CloneRenderTarget(GraphicsDevice device, int numberLevels)
        {
            // Width, height and multisampling follow the presentation parameters. The format comes
            // from the display mode.
            return new RenderTarget2D(device,
                device.PresentationParameters.BackBufferWidth,
                device.PresentationParameters.BackBufferHeight,
                numberLevels, device.DisplayMode.Format,
                device.PresentationParameters.MultiSampleType,
                device.PresentationParameters.MultiSampleQuality);
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // The effect is not disposed here; it comes from the content manager.
            spriteBatch.Dispose();
            resolveTarget.Dispose();
            renderTarget1.Dispose();
        }

        /// <summary>
        /// This function is redefined and is used to draw the scene with the light scattering effect.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            //Copy the contents of the back buffer into the resolveTarget
            GraphicsDevice.ResolveBackBuffer(resolveTarget);
            
            // Pass resolveTarget through Light Scattering Shader, which goes in renderTarget1
            DrawFullscreenQuad(resolveTarget, renderTarget1, lightScatteringEffect);

            // Finally draw renderTarget1, which contains the light scattering data to the screen.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            // Drawn with no blending, so it fully replaces the back buffer with the scattering
            // result.
            spriteBatch.Draw(renderTarget1.GetTexture(),
                             new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height),
                             Color.White);
            spriteBatch.End();      
        }

        /// <summary>
        /// In order to do a post process, we have to draw a scene on the whole screen.
        /// This function is used to draw a fullscreen quad with any effect on it, with a render target to draw on.
        /// </summary>
        /// <param name="texture"> We need to know which texture to draw.</param>
        /// <param name="renderTarget"> We need to know where to draw the texture.</param>
        /// <param name="effect"> Give the effect that is use to draw the texture.</param>
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect)
        {
            // Render target 0 is set back to null afterwards, so later drawing goes to the back
            // buffer again.
            GraphicsDevice.SetRenderTarget(0, renderTarget);
            DrawFullscreenQuad(texture,
                               renderTarget.Width, renderTarget.Height,
                               effect);
            GraphicsDevice.SetRenderTarget(0, null);
        }

        /// <summary>
        /// In order to do a post process, we have to draw a scene on the whole screen.
        /// This function is used to draw a fullscreen quad with any effect on it.
        /// </summary>
        /// <param name="texture"> We need to know which texture to draw.</param>
        /// <param name="width"> The width of the scene.</param>
        /// <param name="height"> The heigh of the scene.</param>
        /// <param name="effect"> Give the effect that is use to draw the texture.</param>
        void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
        {
            // Immediate mode sets the sprite batch's own shaders at Begin, so the scattering
            // shader set by the effect pass after it stays in use for the sprite quad.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            // Begin effect.
            effect.Begin();
            // Only the first pass of the current technique is applied.
            effect.CurrentTechnique.Passes[0].Begin();

            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            
            spriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        /// <summary>
        /// Computes the gaussian function for a given sample offset.
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        private float ComputeGaussian(float n)
        {
            // With theta = 1 this is the standard normal density: n = 0 gives about 0.399, and n =
            // 1 gives about 0.242. No code here calls it.
            float theta = 1.0f;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) * Math.Exp(-(n * n) / (2 * theta * theta)));
        }
        #endregion
    }
}
