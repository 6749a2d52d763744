/*
 * Runs the main menu as a lazily created singleton. Initialize must be called once to load the
 * background texture and build four stacked buttons, and after that Update and Draw run each frame
 * while the menu has focus. GetFocus resets the menu to Init, and Update then steps through Init,
 * Appearing and Normal. It starts a scattering-shader transition, fades the buttons in over
 * timeAppear, and once the shader is on hold it keeps alternating between two shader parameter
 * sets. OnClick hands focus to the state that matches the clicked button type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Peldaro.GUI;
using Peldaro.PostProcess;

namespace Peldaro.GameState
{
    public class StateMainMenu : ButtonContainer
    {
        // Gros chiasse pour empecher la suppression du menu
        public static StateMainMenu Get()
        {
            // Created on the first call; the private constructor makes this the only way to get
            // the menu.
            if(instance == null)
            {
                instance = new StateMainMenu();
            }
            return instance;
        }
        private static StateMainMenu instance = null;

        // Classical methods
        public void Initialize(Peldaro in_game)
        {
            Game = in_game;
            textureMainMenu = in_game.Content.Load<Texture2D>(@"Images/MainMenu");

            texBatch = new SpriteBatch(in_game.GraphicsDevice);
            texPosition = new Rectangle(0, 0, in_game.GraphicsDevice.Viewport.Width, in_game.GraphicsDevice.Viewport.Height);

            texColor = new Color(255, 255, 255);


            int buttonWidth = 240;
            int buttonHeight = 72;

            int xPos = (int)(in_game.GraphicsDevice.Viewport.Width / 2.0f);
            int yPos = 200;
            int margin = 0;

            // The 240×72 defaults are replaced before any button uses them, because each button
            // sets its own size.
            buttonWidth = 166;
            buttonHeight = 112;

            // Each button is centred on xPos and stacked under the previous one with no gap. On a
            // 1280-wide viewport: Single at X 557, Y 200; Score at X 539 (203/2 truncates to 101),
            // Y 312; Credits at X 526, Y 411; Quit at X 540, Y 510.
            int Xposition = xPos - (int)(buttonWidth / 2.0f);

            AddButton(new GUI.Button(in_game, this, GUI.Button.ButtonType.Single, new Rectangle(Xposition, yPos, buttonWidth, buttonHeight), GUI.Button.texButtonSingle, true, true));
            yPos += buttonHeight + margin;
            
            buttonWidth = 203;
            buttonHeight = 99;
            Xposition = xPos - (int)(buttonWidth / 2.0f);

            AddButton(new GUI.Button(in_game, this, GUI.Button.ButtonType.Score, new Rectangle(Xposition, yPos, buttonWidth, buttonHeight), GUI.Button.texButtonScore, false, true));
            yPos += buttonHeight + margin;

            buttonWidth = 228;
            buttonHeight = 99;
            Xposition = xPos - (int)(buttonWidth / 2.0f);

            AddButton(new GUI.Button(in_game, this, GUI.Button.ButtonType.Credits, new Rectangle(Xposition, yPos, buttonWidth, buttonHeight), GUI.Button.texButtonCredit, false, true));
            yPos += buttonHeight + margin;

            buttonWidth = 200;
            buttonHeight = 105;
            Xposition = xPos - (int)(buttonWidth / 2.0f);

            AddButton(new GUI.Button(in_game, this, GUI.Button.ButtonType.Quit, new Rectangle(Xposition, yPos, buttonWidth, buttonHeight), GUI.Button.texButtonQuit, false, true));
        }

        public override void OnClick(GUI.Button buttonClicked)
        {
            base.OnClick(buttonClicked);
            // Each button type hands focus to another state, and Quit goes to StateGameOver. Any
            // other type gets only the base handling.
            switch (buttonClicked.typeButton)
            {
                case GUI.Button.ButtonType.Quit:
                    StateGameOver.Get().GetFocus();
                    break;
                case GUI.Button.ButtonType.Credits:
                    StateCredits.Get().GetFocus();
                    break;
                case GUI.Button.ButtonType.Single:
                    StateSingleMenu.Get().GetFocus();
                    break;
                case GUI.Button.ButtonType.Score:
                    StateScore.Get().GetFocus();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Holding a button triggers nothing in this menu.
        /// </summary>
        public override void OnHeld(GUI.Button buttonHeld)
        {
        }

        public void GetFocus()
        {
            // Only the top-level state is reset and the buttons hidden. myNormalState keeps its
            // value, so the Normal cycle picks up from its last branch.
            myState = StateMain.Init;
            SetAllAlpha(0.0f);
            GameStateManager.Get().StateGame = GameStateManager.GameState.MainMenu;
        }
        public void Update(GameTime elapsedTime)
        {
            // The audio engine is pumped only while deployed, because SoundManager.Get returns
            // null otherwise.
            if (SoundManager.IsDeployed)
                SoundManager.Get().Update();
            // The shader settings are advanced before the state checks, so the OnHold test below
            // sees this frame's progress.
            Game.scatteringSettings.Update(elapsedTime);

            base.Update(elapsedTime);
            if (myState == StateMain.Init)
            {
                // Enclenchement du scatter 
                Game.scatteringSettings.ChangeShaderParametersSlowly(0.55f, 0.15f, 0.85f, 0.1f, timeAppear);
                // Init lasts exactly one frame: the transition is requested and the fade timer
                // starts again from zero.
                myState = StateMain.Appearing;
                SetAllAlpha(0.0f);
                timeCurrentAppear = TimeSpan.Zero;

            }
            else if (myState == StateMain.Appearing)
            {
                timeCurrentAppear += elapsedTime.ElapsedGameTime;
                // Squaring gives an ease-in fade: at 0.3 s of the 0.6 s, t is 0.5², so alpha is
                // 0.25. Once past 0.6 s, t is above 1 and is no longer applied.
                float t = (float)(timeCurrentAppear.TotalSeconds / timeAppear.TotalSeconds);
                t *= t;
                if (t >= 0.0f && t <= 1.0f)
                {
                    SetAllAlpha(t);
                }
                // Leaving Appearing waits on the shader reaching OnHold, not on the timer above.
                if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                    myState = StateMain.Normal;

            }
            else if (myState == StateMain.Normal)
            {
                // Each branch only starts the next transition once the current one is OnHold, so
                // the two parameter sets alternate, each lasting its own four second duration.
                if (myNormalState == NormalState.SwitchingToInversed)
                {
                    if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                    {
                        // This branch requests the same parameters as the appearing transition.
                        // The other branch differs only in its second argument, -0.1 instead of
                        // 0.15.
                        Game.scatteringSettings.ChangeShaderParametersSlowly(0.55f, 0.15f, 0.85f, 0.1f, timeSwitchNormal);
                        myNormalState = NormalState.SwitchingToNormal;
                        return;
                    }
                        
                }
                else if(myNormalState == NormalState.SwitchingToNormal)
                {
                    if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                    {
                        Game.scatteringSettings.ChangeShaderParametersSlowly(0.55f, -0.1f, 0.85f, 0.1f, timeSwitchInversed);
                        myNormalState = NormalState.SwitchingToInversed;
                    }
                        

                }
            }
        }

        public void Draw(GameTime gameTime)
        {
            // The order matters: the full-screen background goes down first, then the buttons
            // through the base Draw, then the game's shared drawing on top.
            Game.graphics.GraphicsDevice.Clear(colorClear);
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            texBatch.Begin();
            texBatch.Draw(textureMainMenu, texPosition, texColor);
            texBatch.End();
            
            Draw();
            Game.DrawBase(gameTime);
        }

        // MEMBERS
        TimeSpan timeAppear = TimeSpan.FromSeconds(0.6);
        TimeSpan timeButtonAppear = TimeSpan.FromSeconds(3.0);
        TimeSpan timeCurrentAppear = TimeSpan.Zero;

        /// <summary>
        /// Durations of the two alternating Normal transitions.
        /// </summary>
        TimeSpan timeSwitchInversed = TimeSpan.FromSeconds(4);
        TimeSpan timeSwitchNormal = TimeSpan.FromSeconds(4);
        Color colorClear = new Color(0,0,0);
        // CTOR
        StateMainMenu()
        {
            myState = StateMain.Init;
            // The Normal cycle starts in the branch that requests the same parameters as the
            // appearing transition.
            myNormalState = NormalState.SwitchingToInversed;
        }

        // SUB CLASSES AND ENUM
        enum StateMain
        {
            Init,
            Appearing,
            Normal
        }

        // Member
        Peldaro Game;
        Texture2D textureMainMenu;

        SpriteBatch texBatch;
        Rectangle texPosition;
        Color texColor;

        NormalState myNormalState;
        StateMain myState;

        // SubClass
        enum NormalState
        {
            SwitchingToInversed,SwitchingToNormal
        }

    }
}
