/*
 * Shows a full-screen trial-mode intro image and waits for a player's choice: A hands focus to the
 * single-player menu, and X opens the marketplace or a sign-in pane. Initialize must run once
 * before drawing, because it loads the image and builds the SpriteBatch that Draw uses. GetFocus
 * registers this screen with GameStateManager and resets the local state to Init. The first Update
 * after that starts a slow shader change over timeAppear, and later Updates poll for input.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Peldaro.GameState
{
    class StateTrialIntro
    {
        #region States

        /// <summary>
        /// Init lasts exactly one Update, long enough to start the shader transition; Normal is
        /// where buttons are read.
        /// </summary>
        private enum State
        {
            Init,
            Normal,
        }

        #endregion

        #region Singleton

        static private StateTrialIntro instance = null;

        private StateTrialIntro() { }

        /// <summary>
        /// Created lazily on first call, so every caller shares one instance and the fields persist
        /// across focus changes.
        /// </summary>
        static public StateTrialIntro Get()
        {
            if (instance == null)
            {
                instance = new StateTrialIntro();
            }
            return instance;
        }

        #endregion

        #region Fields
        private Peldaro Game;

        // Background texture
        private SpriteBatch texBatch;
        private Rectangle texPosition;
        private Color texColor;
        private Color colorClear = new Color(0, 0, 0);
        private Texture2D textureTrialIntro;

        private State myState;

        /// <summary>
        /// Duration handed to the scattering shader so its parameters ease in over 0.6 s instead of
        /// jumping.
        /// </summary>
        private TimeSpan timeAppear = TimeSpan.FromSeconds(0.6);

        #endregion

        #region Initialization

        public void Initialize(Peldaro in_game)
        {
            Game = in_game;

            // Until this runs, textureTrialIntro and texBatch are null and Draw would fail.
            textureTrialIntro = in_game.Content.Load<Texture2D>("Images/TrialPresentation");

            texBatch = new SpriteBatch(in_game.GraphicsDevice);
            // The viewport size is read once here, so the image fills the screen as it was at
            // Initialize time.
            texPosition = new Rectangle(0, 0, in_game.GraphicsDevice.Viewport.Width, in_game.GraphicsDevice.Viewport.Height);
            texColor = new Color(255, 255, 255);
        }

        /// <summary>
        /// Acquire the focus
        /// </summary>
        public void GetFocus()
        {
            GameStateManager.Get().StateGame = GameStateManager.GameState.TrialModeIntro;
            // Resetting to Init means the shader transition restarts every time this screen
            // regains focus.
            myState = State.Init;
        }

        #endregion

        #region Update Method

        /// <summary>
        /// Update the game logic
        /// </summary>
        /// <param name="elapsedTime">The game time.</param>
        public void Update(GameTime elapsedTime)
        {
            //Update Sound
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().Update();
            }

            //Update camera (shaders etc)
            Game.scatteringSettings.Update(elapsedTime);

            if (myState == State.Init)
            {
                // Called only once per focus because the state flips to Normal right after; the
                // per-frame scatteringSettings.Update carries the change through to the end.
                Game.scatteringSettings.ChangeShaderParametersSlowly(0.55f, 0.15f, 0.85f, 0.1f, timeAppear);

                myState = State.Normal;
            }
            else if (myState == State.Normal)
            {
                // A is checked first, so if A and X arrive in the same frame, X is ignored.
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    StateSingleMenu.Get().GetFocus();
                }
                // X is ignored while the Guide it opened is still shown.
                else if (!Guide.IsVisible && GameStateManager.Get().IsAnyPlayerPressed(Buttons.X))
                {
                    // Finds which pad pressed X, so the marketplace opens for that player's
                    // profile.
                    PlayerIndex player = GameStateManager.Get().IsAnyPlayerPressedWithPlayer(Buttons.X);

                    SignedInGamer wat = Gamer.SignedInGamers[player];
                    // The marketplace opens only if that pad has a signed-in profile allowed to
                    // buy content; otherwise a one-pane, online-only sign-in is shown.
                    if (wat != null && wat.Privileges.AllowPurchaseContent)
                        Guide.ShowMarketplace(player);
                    else
                        Guide.ShowSignIn(1, true);
                }
            }
        }

        #endregion

        #region Draw Method

        /// <summary>
        /// Draw the game
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Draw(GameTime gameTime)
        {
            Game.graphics.GraphicsDevice.Clear(colorClear);
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            texBatch.Begin();
            texBatch.Draw(textureTrialIntro, texPosition, texColor);
            texBatch.End();

            // DrawBase runs after the image, so whatever it draws lands on top of the intro
            // picture.
            Game.DrawBase(gameTime);
        }

        #endregion

    }
}
