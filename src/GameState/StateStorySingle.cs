/*
 * Runs the single-player story screen through one shared instance that Get creates on first use.
 * Initialize must store the game object before Update or Draw run. GetFocus resets the screen to
 * its Init step and registers it with the state manager. The first Update after that starts a
 * timed shader parameter change and moves to StoryRunning, after which each frame updates shadows
 * and the world and draws the world around the game's base drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Peldaro.GameState
{
    public class StateStorySingle
    {
        /// <summary>
        /// Created lazily by Get and then reused, so Initialize and GetFocus act on the same object
        /// each time.
        /// </summary>
        private static StateStorySingle instance;

        private Peldaro Game;

        /// <summary>
        /// Transition time handed to ChangeShaderParameters when the story starts, two seconds.
        /// </summary>
        TimeSpan timeToSwitchNormal = TimeSpan.FromSeconds(2);
        
        StoryState myState;

        Color colorClear = new Color(0, 0, 0);

        enum StoryState
        {
            Init,
            StoryRunning,
        }

        public static StateStorySingle Get()
        {
            if (instance == null)
            {
                instance = new StateStorySingle();
                
            }
            return instance;
        }
        public void Initialize(Peldaro in_game)
        {
            Game = in_game;
            // Starting in Init means the first Update issues the shader change before any world
            // update or draw.
            myState = StoryState.Init;
        }
        private StateStorySingle()
        {
        }
        public void GetFocus()
        {
            
            // Resetting here lets each return to this screen replay the two-second shader
            // transition.
            myState = StoryState.Init;
            GameStateManager.Get().StateGame = GameStateManager.GameState.StorySingle;
        }

        public void Update(GameTime elapsedTime)
        {
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().Update();
            }
            
            // Runs in both states so a transition started in Init keeps advancing on the following
            // frames.
            Game.scatteringSettings.Update(elapsedTime);
            switch (myState)
            {
                case (StoryState.Init):
                    // Runs exactly once per focus, because the state moves to StoryRunning on the
                    // same call.
                    Game.scatteringSettings.ChangeShaderParameters(0.65f,0.10f,0.85f,0.1f,timeToSwitchNormal);
                    
                    myState = StoryState.StoryRunning;
                    break;

                case (StoryState.StoryRunning):
                    Procedural_Graphics.ShadowManager.Get().Update(elapsedTime);
                    
                    Game.myWorld.Update(elapsedTime);
                    break;
            }
            
        }

        public void Draw(GameTime gameTime)
        {
            
            Game.graphics.GraphicsDevice.Clear(colorClear);
            // Depth testing is switched on each frame before the world draws.
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            if (myState == StoryState.StoryRunning)
            {
                // While still in Init, that frame shows only the clear colour and the base
                // drawing.
                Game.myWorld.Draw();
            }

            // Sits between the two world calls, so the world is drawn before it and
            // DrawAfterPostProcess after it.
            Game.DrawBase(gameTime);

            if (myState == StoryState.StoryRunning)
            {
                Game.myWorld.DrawAfterPostProcess();

            }
            
        }
    }
}
