/*
 * Runs the single-player challenge menu as a singleton button container: Initialize lays out five
 * centered buttons once, Update animates the background scattering shader and keeps trial-locked
 * buttons disabled, and OnClick starts a challenge level or returns to the main menu. Update
 * drives a small state machine: Init starts a short fade, Appearing waits until the scattering
 * settings report OnHold, and Normal then alternates between two shader parameter sets while
 * listening for B. GetFocus rewinds that machine so the fade replays each time the menu is
 * entered.
 */
using System;

//Added
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Peldaro.GUI;
using Peldaro.PostProcess;

namespace Peldaro.GameState
{
    public class StateSingleMenu : ButtonContainer
    {
        enum StateMain : int
        {
            Init = 0,
            Appearing = 1,
            Normal = 2
        }


        enum NormalState : int
        {
            SwitchingToInversed = 0,
            SwitchingToNormal = 1
        }

        static StateSingleMenu instance;

        //Use Peldaro
        Peldaro Game;

        //Texture and pos
        private Texture2D textureMainMenu;
        private SpriteBatch texBatch;
        private Rectangle texPosition;
        private Color texColor;

        //Button
        private Button buttonChallengeEye;
        private Button buttonChallengeWar;


        NormalState myNormalState;
        StateMain myState;

        /// <summary>
        /// Timing of the opening fade and of each leg of the Normal cycle; with 4 s per leg, a full
        /// back-and-forth takes 8 s.
        /// </summary>
        TimeSpan timeAppear = TimeSpan.FromSeconds(0.2);
        TimeSpan timeSwitchInversed = TimeSpan.FromSeconds(4);
        TimeSpan timeSwitchNormal = TimeSpan.FromSeconds(4);

        Color colorClear = new Color(0,0,0);

        private StateSingleMenu()
        {
            myState = StateMain.Init;
            myNormalState = NormalState.SwitchingToInversed;
        }

        //Singleton
        static public StateSingleMenu Get()
        {
            // Created on first request; the private constructor makes this the only way to get an
            // instance.
            if (instance == null)
            {
                instance = new StateSingleMenu();
            }
            return instance;
        }

        //Want to be Update
        public void GetFocus()
        {
            // Resets both state machines so the next Update starts the fade again, then makes
            // SingleMenu the active game state.
            myState = StateMain.Init;
            myNormalState = NormalState.SwitchingToInversed;
            GameStateManager.Get().StateGame = GameStateManager.GameState.SingleMenu;
        }

        public void Initialize(Peldaro in_game)
        {
            Game = in_game;

            textureMainMenu = in_game.Content.Load<Texture2D>("Images/MainMenu");
            texBatch = new SpriteBatch(in_game.GraphicsDevice);
            // The background texture is stretched over the whole viewport, whatever its own size.
            texPosition = new Rectangle(0, 0, in_game.GraphicsDevice.Viewport.Width, in_game.GraphicsDevice.Viewport.Height);
            texColor = new Color(255, 255, 255);

            //Button init
            int curY = 200;
            // Buttons stack with no gap starting at y = 200; each block adds its height to curY.
            int offsetY = 00; //Vertical space between two buttons
            bool active = true;
            // All source sizes are scaled by 0.8 and truncated to int: the first button's 302×99
            // becomes 241×79, and on a 1280-wide viewport its x is 640 − 120 = 520.
            float globalFactor = 0.8f;
            int buttonLongSize;
            int buttonHighSize;
            int buttonX;

            #region Button challenge shadowers
            buttonLongSize = (int)(302f * globalFactor);
            buttonHighSize = (int)(99f * globalFactor);
            buttonX = (int)(in_game.GraphicsDevice.Viewport.Width / 2f);
            buttonX = buttonX - (int)(buttonLongSize / 2f);

            AddButton(new Button(in_game, this, Button.ButtonType.ChallengeShadowers, new Rectangle(buttonX, curY,
                buttonLongSize, buttonHighSize), Button.texButtonChallengeShadowers, true, active));

            // With heights 79, 79, 93 and 79, the five buttons start at y 200, 279, 358, 451 and
            // 530.
            curY = curY + buttonHighSize + offsetY;
            #endregion

            #region Button challenge eye
            buttonLongSize = (int)(500f * globalFactor);
            buttonHighSize = (int)(99f * globalFactor);
            buttonX = (int)(in_game.GraphicsDevice.Viewport.Width / 2f);
            buttonX = buttonX - (int)(buttonLongSize / 2f);
            // In trial mode the eye button is created inactive; active is set back to true before
            // the clouds button and cleared again for the war button.
            if (Guide.IsTrialMode)
            {
                active = false;
            }
            buttonChallengeEye = new Button(in_game, this, Button.ButtonType.ChallengeEye, new Rectangle(buttonX, curY,
                buttonLongSize, buttonHighSize), Button.texButtonChallengeEye, false, active);
            AddButton(buttonChallengeEye);
            curY = curY + buttonHighSize + offsetY;
            #endregion

            #region Button challenge clouds
            buttonLongSize = (int)(398f * globalFactor);
            buttonHighSize = (int)(117f * globalFactor);
            buttonX = (int)(in_game.GraphicsDevice.Viewport.Width / 2f);
            buttonX = buttonX - (int)(buttonLongSize / 2f);
            active = true;

            AddButton(new Button(in_game, this, Button.ButtonType.ChallengeClouds, new Rectangle(buttonX, curY,
                buttonLongSize, buttonHighSize), Button.texButtonChallengeClouds, false, active));
            curY = curY + buttonHighSize + offsetY;
            #endregion

            #region Button challenge war
            buttonLongSize = (int)(243f * globalFactor);
            buttonHighSize = (int)(99f * globalFactor);
            buttonX = (int)(in_game.GraphicsDevice.Viewport.Width / 2f);
            buttonX = buttonX - (int)(buttonLongSize / 2f);
            if (Guide.IsTrialMode)
            {
                active = false;
            }
            buttonChallengeWar = new Button(in_game, this, Button.ButtonType.ChallengeWarz, new Rectangle(buttonX, curY,
                buttonLongSize, buttonHighSize), Button.texButtonChallengeWarz, false, active);
            AddButton(buttonChallengeWar);
            curY = curY + buttonHighSize + offsetY;
            #endregion

            #region Button return main menu
            buttonLongSize = (int)(318f * globalFactor);
            buttonHighSize = (int)(99f * globalFactor);
            buttonX = (int)(in_game.GraphicsDevice.Viewport.Width / 2f);
            buttonX = buttonX - (int)(buttonLongSize / 2f);
            AddButton(new Button(in_game, this, Button.ButtonType.ReturnMainMenu, new Rectangle(buttonX, curY,
                buttonLongSize, buttonHighSize), Button.texButtonReturnMainMenu, false, true));
            #endregion
        }


        //To call Draw & write call
        public override void OnClick(Button buttonClicked)
        {
            base.OnClick(buttonClicked);
            // Actions
            switch (buttonClicked.typeButton)
            {
                case Button.ButtonType.ChallengeEye:
                    // The world is reset before the level is built, since the level object is
                    // constructed only after Init returns; StateStorySingle then takes focus.
                    Game.myWorld.Init();
                    Game.SwitchLevel(new Levels.LevelChallengeEye(Game));
                    StateStorySingle.Get().GetFocus();
                    break;
                case Button.ButtonType.ChallengeClouds:
                    Game.myWorld.Init();
                    Game.SwitchLevel(new Levels.LevelChallengeClouds(Game));
                    StateStorySingle.Get().GetFocus();
                    break;
                case Button.ButtonType.ChallengeShadowers:
                    Game.myWorld.Init();
                    Game.SwitchLevel(new Levels.LevelChallengeShadowers(Game));
                    StateStorySingle.Get().GetFocus();
                    break;
                case Button.ButtonType.ChallengeWarz:
                    Game.myWorld.Init();
                    Game.SwitchLevel(new Levels.LevelWarz(Game));            
                    StateStorySingle.Get().GetFocus();
                    break;
                case Button.ButtonType.ReturnMainMenu:
                    StateMainMenu.Get().GetFocus();
                    break;
            }
        }

        public override void OnHeld(Button buttonHeld)
        {
            //do nothing
        }


        public void Update(GameTime elapsedTime)
        {
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().Update();
            }

            // Scattering settings advance before the state machine checks for OnHold, so a
            // transition that ends this tick is seen at once.
            Game.scatteringSettings.Update(elapsedTime);
            base.Update(elapsedTime);
            // Trial status is rechecked every tick, so the two locked buttons become active as
            // soon as trial mode ends, without rebuilding the menu.
            if (Guide.IsTrialMode)
            {
                buttonChallengeWar.IsActive = false;
                buttonChallengeEye.IsActive = false;
            }
            else
            {
                buttonChallengeWar.IsActive = true;
                buttonChallengeEye.IsActive = true;
            }

            // Manager 
            switch (myState)
            {
                case StateMain.Init:
                    // Starts the fade to the first parameter set over 0.2 s; Appearing then waits
                    // for it to finish.
                    Game.scatteringSettings.ChangeShaderParametersSlowly(0.55f, 0.15f, 0.85f, 0.1f, timeAppear);
                    myState = StateMain.Appearing;
                    break;

                case StateMain.Appearing:
                    if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                    {
                        myState = StateMain.Normal;
                    }
                    break;
                case StateMain.Normal:
                    // B hands focus to the main menu, but the rest of this tick's switch still
                    // runs.
                    if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.B))
                    {
                        StateMainMenu.Get().GetFocus();
                    }                    
                    switch (myNormalState)
                    {
                        case NormalState.SwitchingToInversed:
                            // Each case waits for the running transition to end, starts the next
                            // one and hands over to the other case, so the second parameter cycles
                            // 0.15 → −0.1 → 0.15 at 4 s per leg; the first leg after Appearing
                            // targets the values the fade already reached.
                            if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                            {
                                Game.scatteringSettings.ChangeShaderParametersSlowly(0.55f, 0.15f, 0.85f, 0.1f, timeSwitchNormal);
                                myNormalState = NormalState.SwitchingToNormal;
                            }
                            break;
                        case NormalState.SwitchingToNormal:
                            if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                            {
                                Game.scatteringSettings.ChangeShaderParametersSlowly(0.55f, -0.1f, 0.85f, 0.1f, timeSwitchInversed);
                                myNormalState = NormalState.SwitchingToInversed;
                            }
                            break;
                    }
                    break;
            }

        }

        public void Draw(GameTime gameTime)
        {
            // Clears to black and enables depth testing before the background and buttons are
            // drawn.
            Game.graphics.GraphicsDevice.Clear(colorClear);
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            texBatch.Begin();
            texBatch.Draw(textureMainMenu, texPosition, texColor);
            texBatch.End();

            // Buttons are drawn after the background so they appear on top, and DrawBase comes
            // last.
            Draw(); //To Draw the buttons we need to call draw in the Game

            Game.DrawBase(gameTime);
        }
    }
}
