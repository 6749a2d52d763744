/*
 * Sets up the XNA game: a 1280x720 multisampled back buffer, the best depth-stencil format the
 * default adapter supports, a light-scattering component, and the game's singletons and object
 * pools. Per-frame work goes to GameStateManager, which both updates and draws. base.Draw, which
 * draws the registered components, runs only when something calls DrawBase. Levels live on the
 * shared World and are swapped through SwitchLevel, which disposes the outgoing level.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Peldaro.Tools;
using Peldaro.Procedural_Graphics;
using Peldaro.Ennemies;
using Peldaro.Gameplay;
using Peldaro.GUI;

using Peldaro.Environment;
using Peldaro.GameState;
using Peldaro.Gameplay.Rynth;
using Peldaro.Levels;
using Peldaro.PostProcess;
using Peldaro.Particles;


namespace Peldaro
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Peldaro : Microsoft.Xna.Framework.Game
    {
        public enum DrawState
        {
            DrawNormal,
            DrawDebug
        }

        public GraphicsDeviceManager graphics;
        public LightScatteringComponent lightScattering;
        public ScatteringSettings scatteringSettings;

        public DrawState drawingState;


        TimeSpan oneSecond = new TimeSpan(0, 0, 0, 1, 0);
        TimeSpan sinceLastFPS = TimeSpan.Zero;
        TimeSpan sinceLastFPSUpdate = TimeSpan.Zero;
        int nbFrames;
        int nbFramesUpdate;
        
        float FPS;
        float FPSUpdate;

        Effect particleEffect;

        public World myWorld;

        public Peldaro()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.MinimumPixelShaderProfile = ShaderProfile.PS_2_0;
            // Construction throws if the adapter supports none of the formats that
            // SelectStencilMode probes.
            graphics.PreferredDepthStencilFormat = SelectStencilMode();
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferMultiSampling = true;
            

            Content.RootDirectory = "Content";
            drawingState = DrawState.DrawNormal;
            
            // With a variable time step, Update and Draw run once per frame with the real elapsed
            // time, so the 16 ms target below does not pace the game.
            IsFixedTimeStep = false;
            this.TargetElapsedTime = new TimeSpan(0, 0, 0, 0, 16);
            lightScattering = new LightScatteringComponent(this);
            Components.Add(lightScattering);

            // scatteringSettings is created but, unlike lightScattering, is not added to
            // Components, so it gets no automatic Update or Draw calls.
            scatteringSettings = new ScatteringSettings(this);
            Components.Add(new GamerServicesComponent(this));

            Guide.SimulateTrialMode = false;

        }

        protected override void Initialize()
        {
            // base.Initialize initializes the registered components and calls LoadContent. So
            // LoadContent below runs before the rest of this method, and GraphicsDevice is ready
            // for PrimitiveBatch.
            base.Initialize();
            LevelBase.LoadContent(this);
            myWorld = new World(this);
            CooldownDisplay.Get().Initialize(this);  
            ShadowManager.Initialize(this);
            PrimitiveBatch.Initialize(GraphicsDevice);
            BlendManager.Get().Initialize(this);
            HUD.Get().Initialize(this);
            Button.Initialize(this);
            GameStateManager.Get().Initialize(this);
            Wanderer.InitializeAllWanderer(this, 50);
            WandereringEye.InitializeAllWandereringEye(this, 100);
            GlowingCloud.InitializeAllGlowingCloud(this, 200);
            RynthExplosion.InitializeAllRynthExplosions(this, 20);
            FallingRock.InitializeAllFallingRock(this, 10);
            Shockwave.InitializeAllShockwave(this,14);
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {

            // Applies the back-buffer, multisampling and depth-stencil preferences set in the
            // constructor.
            graphics.ApplyChanges();
            FontDrawer.Get().Initialize(this);
            HUD.Get().LoadContent(this);

            GlowingCloud.LoadContent(this);
            ShadowBonus.LoadContent(this);

            particleEffect = Content.Load<Effect>("PostProcess/ParticleEffect");

            SparklingPlumeParticleSystem.LoadContentTexture(this);
            FocusingParticleSystem.LoadContentTexture(this);
            ShipShadowsParticleSystem.LoadContentTexture(this);
            ExplosionFocusParticleSystem.LoadContentTexture(this);
            // Music starts only when SoundManager reports IsDeployed; otherwise nothing is started
            // here.
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().StartMusic();
            }
            Contestant.LoadContent(this);
            TextFeedbackFading.LoadContent(this);
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            FontDrawer.Get().Destroy();
            myWorld.Destroy();
            CooldownDisplay.Get().Destroy();
            GlowingCloud.UnloadContent();
            ShadowBonus.UnloadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Registered components such as lightScattering update first, then the current game
            // state.
            base.Update(gameTime);
            GameStateManager.Get().Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // base.Draw is not called here. Component drawing happens only when DrawBase is
            // called, in whatever order the drawing code places it relative to its own passes.
            GameStateManager.Get().Draw(gameTime);
        }

        public void DrawBase(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        /// <summary>
        /// The current level is disposed before the new one is stored. The current level is null
        /// before the first switch, so nothing is disposed then.
        /// </summary>
        public void SwitchLevel(LevelBase newLevel)
        {
            if (myWorld.myLevel != null)
            {
                myWorld.myLevel.Dispose();
            }
            this.myWorld.myLevel = newLevel;
        }

         /// <summary>
         /// Probes depth-stencil formats against the desktop's current surface format, from 24-bit
         /// depth with 8-bit stencil down to 15-bit depth with 1-bit stencil, and returns the first
         /// one the hardware device accepts. No format without a stencil is tried, so an adapter
         /// lacking stencil support makes construction throw.
         /// </summary>
         private DepthFormat SelectStencilMode() 
        {
            GraphicsAdapter adapter = GraphicsAdapter.DefaultAdapter;

            SurfaceFormat format = adapter.CurrentDisplayMode.Format;

            if (adapter.CheckDepthStencilMatch(DeviceType.Hardware, format, format, DepthFormat.Depth24Stencil8))
            {
                return DepthFormat.Depth24Stencil8;
            }
            else if (adapter.CheckDepthStencilMatch(DeviceType.Hardware, format, format, DepthFormat.Depth24Stencil8Single))
            {
                return DepthFormat.Depth24Stencil8Single;
            }
          
            else if (adapter.CheckDepthStencilMatch(DeviceType.Hardware, format, format, DepthFormat.Depth24Stencil4))
            {
                return DepthFormat.Depth24Stencil4;
            }
            else if (adapter.CheckDepthStencilMatch(DeviceType.Hardware, format, format, DepthFormat.Depth15Stencil1))
            {
                return DepthFormat.Depth15Stencil1;
            }
            else
            {
                throw new ApplicationException("Could Not Find Stencil Buffer for Default Adapter");
            }
        }
    }
}
