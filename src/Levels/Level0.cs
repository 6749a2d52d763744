/*
 * Runs a timed survival level: the ship must last twenty seconds of running time, after which the
 * level reports itself finished and creates Level1 as the next level. The timer does not count
 * until the base state reaches LevelRunning. On that first running frame Update zeroes it, and
 * from then on adds each running frame's elapsed game time. DrawAfterPostProcess shows the
 * remaining seconds only from that frame on.
 */
using System;

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using Peldaro;

#endregion

namespace Peldaro.Levels
{
    /// <summary>
    /// First level: survive until the timer runs out
    /// </summary>
    public class Level0 : LevelBase
    {
        #region Fields
        /// <summary>
        /// Twenty seconds, which the timer must strictly exceed for the level to end.
        /// </summary>
        private TimeSpan timeToFinishLevel = new TimeSpan(0, 0, 20);
        private TimeSpan timeCurrent = TimeSpan.Zero;
        private TimeSpan timeLeft;

        /// <summary>
        /// Stays false until the first Update in the LevelRunning state, so time spent before that
        /// is never counted and the countdown text stays hidden.
        /// </summary>
        private bool isInit = false;
        #endregion

        #region Level Constructor and member functions
        public Level0(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
        }


        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();
            CreateSimpleBonusSpawner();

            // Loaded only when missing, so a restart reuses the texture already in place.
            if (textureInstructions == null)
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level0InstructionsHD");

            // On a restart after the timer has begun, counting starts again from zero.
            if (isInit)
                this.timeCurrent = TimeSpan.Zero;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (textureInstructions != null)
                {
                    textureInstructions = null;
                }
            }
        }

        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
        }
        #endregion

        #region Level over?

        public override bool isLevelFinished()
        {
            // CompareTo above zero means strictly greater, so at exactly 20 s the level still
            // runs.
            if (timeCurrent.CompareTo(timeToFinishLevel) > 0)
                return true;

            return false;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level1(myGame);
        }
        #endregion

        #region Draw

        public override void Draw()
        {
            base.Draw();
        }

        public override void DrawAfterPostProcess()
        {
            base.DrawAfterPostProcess();

            if (isInit)
            {
                // Seconds is only the whole-seconds part: with timeCurrent at 7.4 s, 12.6 s are
                // left and the text reads 12.
                timeLeft = timeToFinishLevel.Subtract(timeCurrent);
                DrawInBottomCenter("Survive " + timeLeft.Seconds.ToString("f0") + " seconds", Color.White);
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();
        }
        #endregion

        #region Update
        public override void Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);

            if (!isInit && myState == LevelState.LevelRunning)
            {
                this.timeCurrent = TimeSpan.Zero;
                isInit = true;
            }

            // In any other state the timer holds its value.
            if (myState == LevelState.LevelRunning)
                this.timeCurrent += elapsedTime.ElapsedGameTime;
        }
        #endregion

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
        }

        public override Vector3 GetShipSpawnPoint()
        {
            return new Vector3(-5, -5, 0);
        }
    }
}
