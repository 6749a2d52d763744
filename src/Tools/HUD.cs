/*
 * Lazily created singleton that stretches one HUD texture over the whole viewport with an
 * adjustable alpha. Before Draw, Initialize must run to size the rectangle and LoadContent must
 * run to create the batch and texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Peldaro.Tools
{
    public  class HUD
    {
        static HUD instance;

        SpriteBatch SpriteBatchHUD;

        Texture2D textureBaseHUD;

        Color ColorHUD;

        public Rectangle positionBaseHUD;

        private Peldaro Game;

        private HUD()
        {
            ColorHUD = new Color(255, 255, 255, 255);
        }

        public static HUD Get()
        {
            if (instance == null)
            {
                instance = new HUD();
            }

            return instance;
        }

        public void Initialize(Peldaro in_game)
        {
            Game = in_game;

            // The rectangle is captured once; later viewport changes are not picked up unless
            // Initialize runs again.
            positionBaseHUD = new Rectangle(0, 0, Game.graphics.GraphicsDevice.Viewport.Width, Game.graphics.GraphicsDevice.Viewport.Height);
        }

        public void LoadContent(Peldaro in_game)
        {
            SpriteBatchHUD = new SpriteBatch(in_game.graphics.GraphicsDevice);
            textureBaseHUD = in_game.Content.Load<Texture2D>("Images/HUD_HD_Black"); // basic textures
        }

        public void Draw()
        {
            SpriteBatchHUD.Begin();
            SpriteBatchHUD.Draw(textureBaseHUD, positionBaseHUD, ColorHUD);
            SpriteBatchHUD.End();
        }

        public void SetAlpha(byte in_Alpha)
        {
            // Only the alpha changes and the RGB tint stays white; e.g. SetAlpha(128) gives a
            // half-alpha tint.
            ColorHUD = new Color(255, 255, 255, in_Alpha);
        }
    }
}
