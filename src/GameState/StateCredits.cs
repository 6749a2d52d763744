/*
 * Runs a two-page credits screen as a small state machine over Init, Appearing1, Normal1 and
 * Normal2. GetFocus rewinds to Init and switches the global game state to Credits. Update then
 * starts a shader fade in Init and waits in Appearing1 until the scattering settings report
 * OnHold. After that, each A press advances one page, and the second press returns to the main
 * menu. Draw picks the texture from the same state, showing the first image for every state before
 * Normal2. Initialize must run before Update or Draw, since it supplies Game, both textures and
 * the sprite batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.PostProcess;
using Peldaro.Tools;

namespace Peldaro.GameState
{
    public class StateCredits
    {
        private enum CreditsState
        {
            Init,
            Appearing1,
            Normal1,
            Normal2
        }

        /// <summary>
        /// A single shared instance, created lazily by Get; the private constructor prevents any
        /// other.
        /// </summary>
        private static StateCredits instance;
        private Peldaro Game;

        private Texture2D textureCredits, textureCredits2;
        private SpriteBatch texBatch;
        private Rectangle texPosition;
        private Color texColor;

        /// <summary>
        /// Duration handed to the scattering fade that Init starts.
        /// </summary>
        private TimeSpan timeSwitchToNormal = TimeSpan.FromSeconds(1.0);
        private Color colorClear = new Color((byte)(0), (byte)(0), (byte)(0));

        private CreditsState myState;

        public static StateCredits Get()
        {
            if (instance == null)
            {
                instance = new StateCredits();
            }
            return instance;
        }

        public void Initialize(Peldaro in_game)
        {
            Game = in_game;

            textureCredits = in_game.Content.Load<Texture2D>("Images/Credits");
            textureCredits2 = in_game.Content.Load<Texture2D>("Images/Credits2");

            texBatch = new SpriteBatch(in_game.GraphicsDevice);
            // Taken once from the viewport in Initialize, so a later viewport resize does not
            // change where the credits are drawn.
            texPosition = new Rectangle(0, 0, Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height);
            texColor = new Color((byte)(255), (byte)(255), (byte)(255));
        }

        private StateCredits()
        {
            myState = CreditsState.Init;
        }
        public void GetFocus()
        {
            myState = CreditsState.Init;
            GameStateManager.Get().StateGame = (GameStateManager.GameState.Credits);
        }

        public void Update(GameTime elapsedTime)
        {
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().Update();
            }

            // Advanced every frame in every state, so the fade started in Init keeps progressing
            // while Appearing1 polls it.
            Game.scatteringSettings.Update(elapsedTime);
            if (myState == CreditsState.Init)
            {
                Game.scatteringSettings.ChangeShaderParameters((0.65f), (0.1f), (0.85f), (0.1f), timeSwitchToNormal);
                // Leaving Init right away means ChangeShaderParameters is called once per visit,
                // since only the constructor and GetFocus set Init again.
                myState = CreditsState.Appearing1;
            }
            else if (myState == CreditsState.Appearing1)
            {
                // Input is ignored until the fade reaches OnHold, so A cannot skip a page while the
                // fade is still running.
                if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                {
                    myState = CreditsState.Normal1;
                }
            }
            else if (myState == CreditsState.Normal1)
	        {
                // The click sound plays only when the sound manager is deployed, but the page
                // change happens either way.
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    if (SoundManager.IsDeployed)
                    {
                        SoundManager.Get().PlayClickMenu();
                    }
                    myState = CreditsState.Normal2;
                }
            }
            else if (myState == CreditsState.Normal2)
	        {
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    if (SoundManager.IsDeployed)
                    {
                        SoundManager.Get().PlayClickMenu();
                    }
                    // Control is handed back by changing the global state; myState stays Normal2
                    // until the next GetFocus resets it.
                    GameStateManager.Get().StateGame = GameStateManager.GameState.MainMenu;
                }
	        }
        }

        public void Draw(GameTime gameTime)
        {
            Game.graphics.GraphicsDevice.Clear(colorClear);
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            if (myState == CreditsState.Init || myState == CreditsState.Appearing1 || myState == CreditsState.Normal1)
	        {
                texBatch.Begin();
                texBatch.Draw(textureCredits, texPosition, texColor);
                texBatch.End();
	        }
            else if (myState == CreditsState.Normal2)
	        {
                texBatch.Begin();
                texBatch.Draw(textureCredits2, texPosition, texColor);
                texBatch.End();
	        }
            // DrawBase runs after the credits image in every state.
            Game.DrawBase(gameTime);
        }
    }
}
