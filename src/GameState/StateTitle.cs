/*
 * Runs the title sequence. It shows a full-screen presents image, then the title image with a
 * Continue prompt that fades in, and waits until a player presses A; the game then moves to the
 * main menu, or to the trial intro in trial mode. Get returns a single lazily created instance.
 * Initialize must run before Update or Draw, because it sets Game and loads the textures and
 * sprite batch they use. Update drives an outer TitleState machine and, during the title phase, an
 * inner BalletState machine; most transitions start a timed change on Game.scatteringSettings and
 * then wait for it to report OnHold. Draw reads the same two states to choose what to show, then
 * hands over to Game.DrawBase.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.PostProcess;
using Peldaro.Tools;

namespace Peldaro.GameState
{
    public class StateTitle
    {
        /// <summary>
        /// Created on the first Get call and reused afterward, so fields such as myState keep their
        /// values across later Get calls.
        /// </summary>
        private static StateTitle instance;

        private Peldaro Game;
        private Texture2D textureIxbeNiaPresents;
        private Texture2D textureBalletOfLightAndShadows;
        private Texture2D textureContinue;
        private SpriteBatch texBatch;
        private Rectangle texPosition;
        private Rectangle texContinuePosition;
        private Color texColor;


        public static StateTitle Get()
        {
            if (instance == null)
            {
                instance = new StateTitle();
            }
            return instance;
        }

        public void Initialize(Peldaro in_game)
        {
            this.Game = in_game;
            this.textureIxbeNiaPresents = in_game.Content.Load<Texture2D>("Images/IxbeNiaPresents");
            this.textureBalletOfLightAndShadows = in_game.Content.Load<Texture2D>("Images/Title");
            this.textureContinue = in_game.Content.Load<Texture2D>("Images/ContinueAlone");
            this.texBatch = new SpriteBatch(in_game.GraphicsDevice);
            // The full-viewport rectangle is shared by both full-screen images, so they are
            // stretched to the screen size whatever their own size.
            this.texPosition = new Rectangle(0, 0, in_game.GraphicsDevice.Viewport.Width, in_game.GraphicsDevice.Viewport.Height);
            // Continue is 400x75, centred horizontally and placed 100 pixels above the bottom
            // edge: on a 1280x720 viewport it spans x 440 to 840 and y 620 to 695.
            this.texContinuePosition = new Rectangle(in_game.GraphicsDevice.Viewport.Width / 2 - 200, in_game.GraphicsDevice.Viewport.Height - 100, 400, 75);
            // A white tint draws the textures with their own colours.
            this.texColor = new Color(255, 255, 255);
        }

        /// <summary>
        /// Outer phase of the sequence, which Update only moves forward: presents image, transition
        /// to the title, title with Continue, and the fade before leaving.
        /// </summary>
        enum TitleState : int
        {
            IxbeNiaPresents,
            FromParadiseToBallet,
            BalletOfLightsAndShadows,
            FromBalletToWhite
        }

        /// <summary>
        /// Sub-phase used while the title is shown. Appearing fades Continue in, then the other two
        /// values alternate each time the shader transition settles.
        /// </summary>
        enum BalletState : int
        {
            Appearing,
            SwitchingToLighty,
            SwitchingBackToNormal
        }

        Color colorClear = new Color(0, 0, 0);
        /// <summary>
        /// timeToRemoveIxbeNia is measured by Update itself; the other spans are handed to
        /// ChangeShaderParameters as the length of each shader transition.
        /// </summary>
        TimeSpan timeToRemoveIxbeNia = TimeSpan.FromSeconds(2.5f);
        TimeSpan timeToSwitchToBallet = TimeSpan.FromSeconds(3.5f);
        TimeSpan timeToDisplayBallet = TimeSpan.FromSeconds(2.5f);
        TimeSpan timeBalletStayStill = TimeSpan.FromSeconds(0.3f);
        TimeSpan timeBalletSwitch = TimeSpan.FromSeconds(4.25f);
        TimeSpan timeBalletToWhite = TimeSpan.FromSeconds(2.0f);
        /// <summary>
        /// Reused as a stopwatch: it counts the presents phase, is reset to zero on entering the
        /// title phase, then counts only OnHold frames during Appearing. Draw also reads it to fade
        /// in Continue.
        /// </summary>
        TimeSpan timeSinceBegin = TimeSpan.Zero;

        BalletState myBalletState;
        TitleState myState;

        float transparency = 0;
        /// <summary>
        /// Tint rebuilt in each Appearing Draw with the current alpha.
        /// </summary>
        Color myColor;

        private StateTitle()
        {
            myState = TitleState.IxbeNiaPresents;
            myBalletState = BalletState.Appearing;
        }

        /// <summary>
        /// Advances the sequence by one frame. Each branch checks only its own phase, so at most
        /// one TitleState change happens per call. scatteringSettings.Update runs last on every
        /// call, so a transition started here begins advancing in the same call and its OnHold
        /// state is seen on a later call.
        /// </summary>
        public void Update(GameTime elapsedTime)
        {
            if (myState == TitleState.IxbeNiaPresents)
            {
                timeSinceBegin += elapsedTime.ElapsedGameTime;

                // This phase counts time itself; the next phases wait for the shader to return to
                // OnHold after each ChangeShaderParameters.
                if (timeSinceBegin.CompareTo(timeToRemoveIxbeNia) > 0)
                {
                    // Starts a 3.5 s shader transition; the same four parameters are used again
                    // when leaving, over 2 s.
                    Game.scatteringSettings.ChangeShaderParameters(1.34f, 0.2f, 1.05f, 0.1f, timeToSwitchToBallet);
                    myState = TitleState.FromParadiseToBallet;
                }
            }
            else if (myState == TitleState.FromParadiseToBallet)
            {
                if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                {
                    myState = TitleState.BalletOfLightsAndShadows;
                    // Reset so Appearing starts its 0.3 s count from zero.
                    timeSinceBegin = TimeSpan.Zero;
                    Game.scatteringSettings.ChangeShaderParameters(1.135f, -0.02f, 0.959f, 0.06f, timeToDisplayBallet);
                }
            }
            else if (myState == TitleState.BalletOfLightsAndShadows)
            {
                if (myBalletState == BalletState.Appearing)
                {
                    if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                    {
                        // Time accumulates only while the shader is settled, so the 0.3 s pause
                        // starts after the 2.5 s reveal has finished.
                        timeSinceBegin += elapsedTime.ElapsedGameTime;
                        if (timeSinceBegin.CompareTo(timeBalletStayStill) > 0)
                        {
                            myBalletState = BalletState.SwitchingToLighty;
                            // Starts the first 4.25 s swing. From here SwitchingToLighty and
                            // SwitchingBackToNormal hand off to each other each time the shader
                            // settles, so the title keeps alternating between two parameter sets
                            // until A is pressed.
                            Game.scatteringSettings.ChangeShaderParameters(0.87f, 0.08f, 0.87f, 0.03f, timeBalletSwitch);
                        }
                    }
                }
                else if (myBalletState == BalletState.SwitchingBackToNormal)
                {
                    if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                    {
                        myBalletState = BalletState.SwitchingToLighty;
                        Game.scatteringSettings.ChangeShaderParameters(0.87f, 0.08f, 0.87f, 0.03f, timeBalletSwitch);
                    }
                    // A is ignored while the system Guide overlay is visible. In both alternating
                    // states a press loads the score, plays the click if sound is deployed, and
                    // starts the 2 s transition that FromBalletToWhite waits on. myBalletState is
                    // left unchanged, so Draw keeps showing Continue during that fade.
                    if (!Guide.IsVisible && GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                    {
                        LoadSaveManager.Get().LoadScore();
                        if (SoundManager.IsDeployed)
                        {
                            SoundManager.Get().PlayClickMenu();
                        }
                        myState = TitleState.FromBalletToWhite;
                        Game.scatteringSettings.ChangeShaderParameters(1.34f, 0.2f, 1.05f, 0.1f, timeBalletToWhite);
                    }
                }
                else if (myBalletState == BalletState.SwitchingToLighty)
                {
                    if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                    {
                        myBalletState = BalletState.SwitchingBackToNormal;
                        Game.scatteringSettings.ChangeShaderParameters(0.55f, 0.1f, 0.85f, 0.1f, timeBalletSwitch);
                    }
                    if (!Guide.IsVisible && GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                    {
                        LoadSaveManager.Get().LoadScore();
                        if (SoundManager.IsDeployed)
                        {
                            SoundManager.Get().PlayClickMenu();
                        }
                        myState = TitleState.FromBalletToWhite;
                        Game.scatteringSettings.ChangeShaderParameters(1.34f, 0.2f, 1.05f, 0.1f, timeBalletToWhite);
                    }
                }
            }
            else if (myState == TitleState.FromBalletToWhite)
            {
                if (Game.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                {
                    // Once the final transition settles, focus goes to the trial intro in trial
                    // mode and to the main menu otherwise.
                    if (Guide.IsTrialMode)
                    {
                        StateTrialIntro.Get().GetFocus();
                    }
                    else
                    {
                        StateMainMenu.Get().GetFocus();
                    }
                }
            }

            // Sound is updated on every call, whatever the phase.
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().Update();
            }

            Game.scatteringSettings.Update(elapsedTime);
        }

        /// <summary>
        /// Chooses the image from myState. The first two phases draw the same presents image, so it
        /// stays on screen while the first shader transition runs.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            Game.graphics.GraphicsDevice.Clear(colorClear);
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            if (myState == TitleState.IxbeNiaPresents)
            {
                // Juste une image plein ecran.
                texBatch.Begin();
                texBatch.Draw(textureIxbeNiaPresents, texPosition, texColor);
                texBatch.End();
            }
            else if (myState == TitleState.FromParadiseToBallet)
            {
                texBatch.Begin();
                texBatch.Draw(textureIxbeNiaPresents, texPosition, texColor);
                texBatch.End();
            }
            else if (myState == TitleState.BalletOfLightsAndShadows || myState == TitleState.FromBalletToWhite)
            {
                // Le Ballet Of Light, ainsi que le continue en surimpression quand tout est touiller.
                texBatch.Begin();
                texBatch.Draw(textureBalletOfLightAndShadows, texPosition, texColor);

                // Pareil avec le continue
                if (myBalletState == BalletState.Appearing)
                {
                    // Fraction of timeBalletStayStill passed: 0.15 s of 0.3 s gives 0.5, alpha
                    // 127. Before the shader is OnHold, timeSinceBegin stays 0 and Continue is
                    // invisible.
                    float transparency = (float)((double)timeSinceBegin.Ticks / (double)timeBalletStayStill.Ticks);
                    myColor = new Color(255, 255, 255, (byte)(transparency * 255));
                    texBatch.Draw(textureContinue, texContinuePosition, myColor);
                }

                // Continue is drawn at full opacity in both alternating states, and also during
                // FromBalletToWhite, since myBalletState keeps its last value there.
                if (myBalletState == BalletState.SwitchingToLighty
                    || myBalletState == BalletState.SwitchingBackToNormal)
                {
                    texBatch.Draw(textureContinue, texContinuePosition, texColor);
                }
                texBatch.End();
            }

            // Called on every frame, after the title sprites.
            Game.DrawBase(gameTime);
        }
    }

}
