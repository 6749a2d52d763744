/*
 * Runs the end-of-game screen as a single shared instance driven by the game loop. Initialize must
 * run first, since GetFocus, Update and Draw all go through the stored game. Outside trial mode
 * the screen exits the game as soon as it gains focus or updates. In trial mode, Update steps a
 * small state machine: it starts a one-second shader transition, waits for the scattering settings
 * to settle, then lets any player quit with B or open the marketplace with X.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.PostProcess;

namespace Peldaro.GameState
{
    public class StateGameOver
    {
        /// <summary>
        /// Created lazily by Get and shared by all callers, so fields such as myState carry over
        /// between visits to this screen.
        /// </summary>
        private static StateGameOver instance;

        private Peldaro Game;

        private Texture2D texTrialQuit;
        private Texture2D textureStoryEnd;
        private SpriteBatch texBatch;
               private Rectangle texPosition;
               private Color texColor;

               enum GameOverState
               {
                   Init,
                   Appearing,
                   TrialQuit,
               }

               GameOverState myState;

        public static StateGameOver Get()
        {
            if (instance == null)
            {
                instance = new StateGameOver();
            }

            return instance;
        }

        public void Initialize(Peldaro in_game)
        {
            Game = in_game;
            texTrialQuit = in_game.Content.Load<Texture2D>("Images/TrialQuit");
            texBatch = new SpriteBatch(in_game.GraphicsDevice);
            // Sized to the viewport when Initialize runs, so the trial image drawn in Draw fills
            // the whole screen; it does not follow later viewport changes.
            texPosition = new Rectangle(0, 0, in_game.GraphicsDevice.Viewport.Width, in_game.GraphicsDevice.Viewport.Height);
                   texColor = new Color(255, 255, 255);
        }


        /// <summary>
        /// Duration handed to ChangeShaderParameters; the Appearing state lasts until that
        /// transition reports OnHold.
        /// </summary>
        System.TimeSpan timeSwitchToNormal = System.TimeSpan.FromSeconds(1);

               Color colorClear = new Color(0, 0, 0);

               private StateGameOver()
               {
                   myState = GameOverState.Init;
               }

        public void GetFocus()
        {
            GameStateManager.Get().StateGame =
                GameStateManager.GameState.GameOver;
                   // Resetting to Init makes each new focus replay the shader transition before
                   // the trial prompt accepts input.
                   myState = GameOverState.Init;
            if (Guide.IsTrialMode == false)       
            {
                Game.Exit();
            }
        }

        public void Update(GameTime elapsedTime)
        {
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().Update();
            }

            Game.scatteringSettings.Update(elapsedTime);

                   if (myState == GameOverState.Init)
                   {
                       if (Guide.IsTrialMode)
                       {
                           // Starts the transition once; moving straight to Appearing keeps this
                           // call from repeating on later frames.
                           Game.scatteringSettings.ChangeShaderParameters(0.65f, 0.1f, 0.85f, 0.1f, timeSwitchToNormal);
                           myState = GameOverState.Appearing;
                       }
                       else
                       {
                           Game.Exit();
                       }

                   }
                   else if (myState == GameOverState.Appearing)
                   {
                       // B and X are not checked until the scattering settings reach OnHold, so a
                       // press during the fade does nothing.
                       if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                       {
                           myState = GameOverState.TrialQuit;
                       }

                   }
                   else if (myState == GameOverState.TrialQuit)
                   {

                       if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.B))
                       {
                           Game.Exit();
                       }
                       else if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.X))
                       {
                           // Finds which player pressed X, so the marketplace opens for that
                           // player's profile.
                           PlayerIndex concerned = GameStateManager.Get().IsAnyPlayerPressedWithPlayer(Buttons.X);
                           SignedInGamer signedInGamer = Gamer.SignedInGamers[concerned];

                           if (signedInGamer != null && signedInGamer.Privileges.AllowPurchaseContent)
                           {
                               Guide.ShowMarketplace(concerned);
                           }
                           else
                           {
                               // With no signed-in profile, or one without purchase rights, this
                               // shows a one-pane sign-in limited to online profiles.
                               Guide.ShowSignIn(1, true);
                           }
                       }

                   }

        }
        
        public void Draw( GameTime gameTime)
        {

                   Game.graphics.GraphicsDevice.Clear(colorClear);

                   Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            // Only trial mode shows the quit image; DrawBase still runs afterwards in every case.
            if (Guide.IsTrialMode)
            {
                texBatch.Begin();

                texBatch.Draw(texTrialQuit, texPosition, texColor);

                texBatch.End();
            }
                Game.DrawBase(gameTime);
        }
    }
}
