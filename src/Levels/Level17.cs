/*
 * Builds a level around Center with five coloured rynths on a ring, four glowing clouds and one
 * half-eye, and ends once ten bonuses have been taken. StartLevel fills the lists. Update drives
 * the rynths and the half-eye only while the level runs, then lets the base update. Draw,
 * DrawDebug and both dispose paths walk the same lists. Dispose and DisposeForRestart each dispose
 * and empty the lists, so a later StartLevel refills them from scratch.
 */
using System.Collections.Generic;
using Peldaro.Ennemies;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Levels
{
    public class Level17 : LevelBase
    {
        #region Fields

        /// <summary>
        /// Made in StartLevel with the default time-based seed, so the cloud squish factors differ
        /// from run to run.
        /// </summary>
        private System.Random randomGen;

        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();

        /// <summary>
        /// Compared with the base count nbBonusTaken in isLevelFinished, and shown next to it in
        /// the bottom text.
        /// </summary>
        private int nbBonusNecessaryToFinish = 10;

        #endregion
        #region Level Constructor and member functions

        public Level17(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();
            CreateBonusSpawnerInCircleAroundCenter(2, 3, 16.5f);

            double angle = 0;
            float distanceRynth = 21f;

            #region ColoredRynths

            // Each rynth sits 2π/5 (72 degrees) further round a circle of radius 21, forming a
            // regular pentagon: blue at 0, green at 72, red at 144, yellow at 216 and indigo at
            // 288 degrees. For blue, cos 0 is 1 and sin 0 is 0, so it lands at Center + (21, 0,
            // 0).
            angle = 00;
            Vector3 blueRynthPos = Center + new Vector3((float)System.Math.Cos(angle) * distanceRynth, (float)System.Math.Sin(angle) * distanceRynth, 0);
            allRynths.Add(new BlueRynth(myGame, blueRynthPos, new Vector2(1, 1)));

            angle += (2 * System.Math.PI / 5);
            Vector3 greenRynthPos = Center + new Vector3((float)System.Math.Cos(angle) * distanceRynth, (float)System.Math.Sin(angle) * distanceRynth, 0);
            allRynths.Add(new GreenRynth(myGame, greenRynthPos, new Vector2(1, 1)));

            angle += (2 * System.Math.PI / 5);
            Vector3 redRynthPos = Center + new Vector3((float)System.Math.Cos(angle) * distanceRynth, (float)System.Math.Sin(angle) * distanceRynth, 0);
            allRynths.Add(new RedRynth(myGame, redRynthPos, new Vector2(1, 1)));

            angle += (2 * System.Math.PI / 5);
            Vector3 yellowRynthPos = Center + new Vector3((float)System.Math.Cos(angle) * distanceRynth, (float)System.Math.Sin(angle) * distanceRynth, 0);
            allRynths.Add(new YellowRynth(myGame, yellowRynthPos, new Vector2(1, 1)));

            angle += (2 * System.Math.PI / 5);
            Vector3 indigoRynthPos = Center + new Vector3((float)System.Math.Cos(angle) * distanceRynth, (float)System.Math.Sin(angle) * distanceRynth, 0);
            allRynths.Add(new IndigoRynth(myGame, indigoRynthPos, new Vector2(1, 1)));
            #endregion

            randomGen = new System.Random();
            #region Clouds
            // Clouds get three quarters of a 3 by 3 grid size, with a random squish factor between
            // 0.3 and 0.6 each, so they do not pulse alike.
            Vector2 cloudsSize = GetSizeFromGrid(3, 3) * .75f;

            // NextDouble returns a value in [0, 1), so each factor lies in [0.3, 0.6).
            float squishFactor = (float)(.3 + randomGen.NextDouble() * .3);
            GlowingCloud ulCloud = new GlowingCloud(myGame, GetPositionOnGrid(5, 5, 4, 2), cloudsSize, squishFactor);

            squishFactor = (float)(.3 + randomGen.NextDouble() * .3);
            GlowingCloud dlCloud = new GlowingCloud(myGame, GetPositionOnGrid(5, 5, 2, 2), cloudsSize, squishFactor);

            squishFactor = (float)(.3 + randomGen.NextDouble() * .3);
            GlowingCloud urCloud = new GlowingCloud(myGame, GetPositionOnGrid(5, 5, 4, 4), cloudsSize, squishFactor);

            squishFactor = (float)(.3 + randomGen.NextDouble() * .3);
            GlowingCloud drCloud = new GlowingCloud(myGame, GetPositionOnGrid(5, 5, 2, 4), cloudsSize, squishFactor);

            allClouds.Add(drCloud);
            allClouds.Add(urCloud);
            allClouds.Add(dlCloud);
            allClouds.Add(ulCloud);
            #endregion

            #region halfEyes

            TheHalfEye anHalfEye = new TheHalfEye(myGame, Center, new Vector2(1, 1), 0f, 0.0075f, 55, 55);
            anHalfEye.Angle = (float)System.Math.PI / 2;
            // SetRotation takes the Angle set just above as its Z value, so the two agree at
            // start.
            anHalfEye.SetRotation(-(float)System.Math.PI / 2, 0, anHalfEye.Angle);
            anHalfEye.DamagePerTickToShadows = .1f;
            anHalfEye.changeColor(Color.White, 20);

            allHalfEye.Add(anHalfEye);

            #endregion

            if (textureInstructions == null)
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level17InstructionsHD");
        }


        /// <summary>
        /// The entity lists are disposed and cleared after the base dispose, whatever the disposing
        /// flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            foreach (BasicRynth myRynth in allRynths)
            {
                myRynth.Dispose();
            }

            foreach (TheHalfEye myHalfEye in allHalfEye)
            {
                myHalfEye.Dispose();
            }

            allHalfEye.Clear();
            allRynths.Clear();

            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        /// <summary>
        /// Gives the same list cleanup as Dispose but keeps the instructions texture, so StartLevel
        /// finds it already loaded on the restart.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            foreach (BasicRynth myRynth in allRynths)
            {
                myRynth.Dispose();
            }

            foreach (TheHalfEye myHalfeye in allHalfEye)
            {
                myHalfeye.Dispose();
            }

            allHalfEye.Clear();
            allRynths.Clear();
        }
        #endregion

        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth myRynth in allRynths)
            {
                myRynth.Draw();
            }

            foreach (TheHalfEye myHalfEye in allHalfEye)
            {
                myHalfEye.Draw();
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth myRynth in allRynths)
            {
                myRynth.Draw();
            }

            foreach (TheHalfEye myHalfEye in allHalfEye)
            {
                myHalfEye.DrawDebug();
            }
        }

        #region Update
        public override void Update(GameTime elapsedTime)
        {
            // The entities update before the base update and only in the running state, so they
            // stay still in any other state.
            if (myState == LevelState.LevelRunning)
            {

                foreach (BasicRynth myRynth in allRynths)
                {
                    myRynth.Update(elapsedTime);
                }

                foreach (TheHalfEye myHalfEye in allHalfEye)
                {
                    myHalfEye.Update(elapsedTime);
                }
            }

            base.Update(elapsedTime);
        }
        #endregion

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
        }

        public override bool isLevelFinished()
        {
            // Uses >= so that passing ten in a single frame still ends the level.
            if (nbBonusTaken >= nbBonusNecessaryToFinish)
                return true;

            return false;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level18(myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // Ten units below Center along Y, well inside the ring of rynths at radius 21.
            return Center - 10f * Vector3.UnitY;
        }

        public override void DrawAfterPostProcess()
        {
            base.DrawAfterPostProcess();
            // For example, "Bonus : 3 / 10".
            DrawInBottomCenter("Bonus : " + nbBonusTaken + " / " + nbBonusNecessaryToFinish, Color.White);
        }
    }
}
