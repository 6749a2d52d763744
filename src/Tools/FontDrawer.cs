/*
 * Holds one shared SpriteBatch and five sprite fonts, loaded once through the game's content
 * manager, and draws single strings with them. Initialize must run before any draw or measure
 * call, since the fonts and batch start out null. Each draw method opens and closes its own
 * Begin/End pair around one DrawString. Callers therefore need no batch of their own, at the cost
 * of one batch per string. Destroy releases only the SpriteBatch, so drawing after it needs
 * Initialize again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace Peldaro.Tools
{
    /// <summary>
    /// Font Drawer.
    /// </summary>
    class FontDrawer
    {

        #region Fields

        // Sprite object
        private SpriteBatch fontSpriteBatch;
        
        /// <summary>
        /// Public so callers can pass any of them to DrawFont or GetFontSize; DrawPescaScale and
        /// the Pesca size helpers use fontBatchPesca.
        /// </summary>
        public SpriteFont fontBatchArial;
        public SpriteFont fontBatchPesca;
        public SpriteFont fontBatchPescaSmall;
        public SpriteFont fontBatchPescaBig;
        public SpriteFont fontBatchPescaHuge;

        private Peldaro Game = null;
        #endregion

        #region Singleton

        static FontDrawer instance = null;

        private FontDrawer(){}

        /// <summary>
        /// Created lazily on first call; every caller shares this one instance and its loaded
        /// fonts.
        /// </summary>
        static public FontDrawer Get()
        {
            if (instance == null)
                instance = new FontDrawer();
            return instance;
        }

        #endregion

        #region Initialization

        public void Initialize(Peldaro game)
        {
            Game = game;
            fontBatchArial = game.Content.Load<SpriteFont>("Font/Arial");

            fontBatchPesca = game.Content.Load<SpriteFont>("Font/Pescadero");
            fontBatchPescaSmall = game.Content.Load<SpriteFont>("Font/PescaderoSmall");
            fontBatchPescaBig = game.Content.Load<SpriteFont>("Font/PescaBig");
            fontBatchPescaHuge = game.Content.Load<SpriteFont>("Font/PescaHuge");

            // Built on the graphics device held by game.graphics; this is the only batch every
            // draw method here uses.
            fontSpriteBatch = new SpriteBatch(game.graphics.GraphicsDevice);
        }

        /// <summary>
        /// The fonts stay owned by the content manager and are not released here; the null check
        /// lets Destroy be called twice.
        /// </summary>
        public void Destroy()
        {
            if (fontSpriteBatch != null)
                fontSpriteBatch.Dispose();
            fontSpriteBatch = null;
        }

        #endregion


        #region To Optimize

        /// <summary>
        /// Each call submits its own batch, so the default sprite states apply and nothing here
        /// sorts this text against other sprites.
        /// </summary>
        public void DrawFont(string textToDraw, Vector2 position, Color color, SpriteFont fontToUse)
        {
            fontSpriteBatch.Begin();
            fontSpriteBatch.DrawString(fontToUse, textToDraw, position, color);
            fontSpriteBatch.End();
        }

        /// <summary>
        /// Returns the width and height in pixels at scale 1; an empty string measures as zero.
        /// </summary>
        public Vector2 GetFontSize(string textToGetSizeFor, SpriteFont fontToGetSize)
        {
            return fontToGetSize.MeasureString(textToGetSizeFor);
        }

        #endregion

        #region Draw Methods

        public void DrawArial(string textToDraw, Vector2 position, Color color)
        {
            fontSpriteBatch.Begin();
            fontSpriteBatch.DrawString(fontBatchArial, textToDraw, position, color);
            fontSpriteBatch.End();
        }

        public void DrawPesca(string textToDraw, Vector2 position, Color color)
        {
            fontSpriteBatch.Begin();
            fontSpriteBatch.DrawString(fontBatchPesca, textToDraw, position, color);
            fontSpriteBatch.End();
        }

        public void DrawPescaSmall(string textToDraw, Vector2 position, Color color)
        {
            fontSpriteBatch.Begin();
            fontSpriteBatch.DrawString(fontBatchPescaSmall, textToDraw, position, color);
            fontSpriteBatch.End();
        }

        public void DrawPescaBig(string textToDraw, Vector2 position, Color color)
        {
            fontSpriteBatch.Begin();
            fontSpriteBatch.DrawString(fontBatchPescaBig, textToDraw, position, color);
            fontSpriteBatch.End();
        }

        /// <summary>
        /// rotationAngle is in radians around originRotation, given in the text's own pixel
        /// coordinates, and the layer depth is fixed at 1.
        /// </summary>
        public void DrawPescaScale(string textToDraw, Vector2 position, Color color, float rotationAngle, Vector2 originRotation, float scale)
        {
            fontSpriteBatch.Begin();
            fontSpriteBatch.DrawString(fontBatchPesca, textToDraw, position, color, rotationAngle, originRotation, scale, SpriteEffects.None, 1);
            fontSpriteBatch.End();
        }

        /// <summary>
        /// Unscaled size; for text drawn with DrawPescaScale, multiply the result by the same
        /// scale.
        /// </summary>
        public Vector2 GetPescaSize(string textToGetSizeFor)
        {
            return fontBatchPesca.MeasureString(textToGetSizeFor);
        }

        public Vector2 GetPescaSmallSize(string textToGetSizeFor)
        {
            return fontBatchPescaSmall.MeasureString(textToGetSizeFor);
        }
        #endregion

    }
}
