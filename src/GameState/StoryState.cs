/*
 * Runs a singleton screen flow: four full-screen image slides, each advanced when any player
 * presses A, followed by the running game world. Initialize must be called before Update or Draw,
 * because it stores the game and creates the sprite batch and screen rectangle. Update moves at
 * most one state per call and calls myWorld.Init when leaving the last slide. Draw chooses the
 * slide or the world from the same state, then always finishes with the game's base drawing and
 * the world's after-post-process pass.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Gameplay;
using Peldaro.Procedural_Graphics;

namespace Peldaro.GameState
{
    public class StateStory
    {
        /// <summary>
        /// Order of the flow: Init applies shader settings, the four slide states wait for A, and
        /// StoryRunning updates the world.
        /// </summary>
        enum StoryState
        {
            Init,
            FirstExplanation,
            SecondExplanation,
            FirstStoryIntroduction,
            SecondStoryIntroduction,
            StoryRunning
        }
        private static StateStory instance;
        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static StateStory Get()
        {
            if (instance == null)
            {
                instance = new StateStory();
            }
            return instance;
        }
        #region Attributes
        private Peldaro Game;
        private Texture2D textureFirstExplanation;
        private Texture2D textureSecondExplanation;
        private Texture2D textureFirstStoryIntro;
        private Texture2D textureSecondStoryIntro;
        private SpriteBatch texBatch;
        /// <summary>
        /// Covers the whole viewport as measured in Initialize, so slides are stretched to that
        /// size.
        /// </summary>
        private Rectangle texPosition;
        private Color texColor;
        private StoryState myState;
        #endregion

        #region Methods
        /// <summary>
        /// Starting in StoryRunning means the world is updated and drawn from the first call and no
        /// slide is shown.
        /// </summary>
        private StateStory()
        {

            myState = StoryState.StoryRunning;
        }

        private Color colorClear = new Color(0, 0, 0);
        /// <summary>
        /// Duration passed with the shader parameters that are set on leaving Init.
        /// </summary>
        private TimeSpan timeToSwitchNormal = TimeSpan.FromSeconds(2);

        public void Initialize(Peldaro in_game)
        {
            Game = in_game;
            texBatch = new SpriteBatch(in_game.GraphicsDevice);
            texPosition = new Rectangle(0, 0,
                in_game.GraphicsDevice.Viewport.Width,
                in_game.GraphicsDevice.Viewport.Height);

            texColor = new Color(255, 255, 255);
        }

        public void Update(GameTime elapsedTime)
        {
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().Update();
            }

            // Updated in every state, so the transition started in Init keeps progressing while
            // slides are shown.
            Game.scatteringSettings.Update(elapsedTime);

            if (myState == StoryState.Init)
            {
                // The state changes in the same call, so this 2-second shader change starts only
                // once per pass through Init.
                Game.scatteringSettings.ChangeShaderParameters(0.65f, 0.1f, 0.85f, 0.1f, timeToSwitchNormal);
                myState = StoryState.FirstExplanation;
            }
            else if (myState == StoryState.FirstExplanation)
            {

                // Each slide state plays the menu click if sound is deployed and moves one state
                // on; because of the else-if chain, one press advances at most one slide per
                // Update.
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    if (SoundManager.IsDeployed)
                    {
                        SoundManager.Get().PlayClickMenu();
                    }
                    myState = StoryState.SecondExplanation;
                }
            }
            else if (myState == StoryState.SecondExplanation)
            {
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    if (SoundManager.IsDeployed)
                    {
                        SoundManager.Get().PlayClickMenu();
                    }
                    myState = StoryState.FirstStoryIntroduction;

                }
            }
            else if (myState == StoryState.FirstStoryIntroduction)
            {
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    if (SoundManager.IsDeployed)
                    {
                        SoundManager.Get().PlayClickMenu();
                    }
                    myState = StoryState.SecondStoryIntroduction;
                    
                }
            }
            else if (myState == StoryState.SecondStoryIntroduction)
            {
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    if (SoundManager.IsDeployed)
                    {
                        SoundManager.Get().PlayClickMenu();
                    }
                    myState = StoryState.StoryRunning;
                    // The world is initialized only here, before its first StoryRunning update.
                    Game.myWorld.Init();

                }
            }
            else if(myState == StoryState.StoryRunning)
            {
                // Shadows and the world are updated only in this state, shadows first.
                ShadowManager.Get().Update(elapsedTime);

                Game.myWorld.Update(elapsedTime);
            }         
        }
       

        public void Draw(GameTime gameTime)
        {
            Game.graphics.GraphicsDevice.Clear(colorClear);

            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            // Init also draws the first explanation slide, so its single frame is not blank.
            if (myState == StoryState.Init)
            {

                texBatch.Begin();
                texBatch.Draw(textureFirstExplanation, texPosition, texColor);
                texBatch.End();
            }
            else if (myState == StoryState.FirstExplanation)
            {
                texBatch.Begin();
                texBatch.Draw(textureFirstExplanation, texPosition, texColor);
                texBatch.End();
            }
            else if (myState == StoryState.SecondExplanation)
            {
                texBatch.Begin();
                texBatch.Draw(textureSecondExplanation, texPosition, texColor);
                texBatch.End();
            }
            else if (myState == StoryState.FirstStoryIntroduction)
            {
                texBatch.Begin();
                texBatch.Draw(textureFirstStoryIntro, texPosition, texColor);
                texBatch.End();
            }
            else if (myState == StoryState.SecondStoryIntroduction)
            {
                texBatch.Begin();
                texBatch.Draw(textureSecondStoryIntro, texPosition, texColor);
                texBatch.End();
            }
            else if (myState == StoryState.StoryRunning)
            {
                // Only this state draws the world scene; slide states draw just their image.
                Game.myWorld.Draw();
            }
            
            // Runs after every branch, so base drawing and the after-post-process pass also happen
            // over the slides.
            Game.DrawBase(gameTime);
            Game.myWorld.DrawAfterPostProcess();
        }
        #endregion
    }
}
