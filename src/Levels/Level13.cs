/*
 * Sets up and runs level 13. The ship spawns just off the arena center, four damaging glowing
 * clouds ring that spot, five coloured Rynths start on grid positions, and a zone periodically
 * spawns a shelter. StartLevel builds everything and is called from the constructor. Rynths are
 * updated before the base class and drawn after it. The level counts as won once no Rynth reports
 * being in its cell, and Level14 follows.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;

#endregion Using Statements

namespace Peldaro.Levels
{
    

    public class Level13 : LevelBase
    {
        // Level 13

        private Random randomGen;
        /// <summary>
        /// Filled by StartLevel, emptied by both teardown paths, and read by the win test.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        //-----------------------------------
        public Level13(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();
            BuildHDLevel();


            // Bonus spawner
            CreateBonusSpawnerAroundShip(3, 3);

            // CLouds
            // Clouds Creation
            randomGen = new Random();

            // The cloud ring surrounds a 4 by 4 square centered at SafeCenter. SafeCenter is
            // Center offset by 2 on every axis, which matches the ship spawn point in X and Y.
            // Each cloud takes the size GetSizeFromGrid returns for 3 by 3, shrunk by 5%.
            Vector2 SafeCloudSize = GetSizeFromGrid(3, 3);
            SafeCloudSize *= 0.95f;
            Vector2 SafeGridSize = 4 * Vector2.One;
            Vector3 SafeCenter = Center + 2f * Vector3.One;

            // Decreasing the ship life
            float DamagePerSec = 0.6f;


            // The four clouds form a pinwheel: each sits half a cloud outside one side of the
            // square and is shifted to one corner. With a square half-width of 2 and a 2 by 2
            // cloud, the offsets from SafeCenter are (-2, 3) above, (3, 2) to the right, (2, -3)
            // below and (-3, -2) to the left.
            Vector3 CloudPos = SafeCenter - SafeGridSize.X / 2 * Vector3.UnitX + (SafeGridSize.Y / 2 + SafeCloudSize.Y / 2) * Vector3.UnitY;
            GlowingCloud c2 = new GlowingCloud(myGame, CloudPos, SafeCloudSize, 0.5f);
            // Random.Next excludes its upper bound, so each cloud independently pulses after a
            // whole number of seconds from 4 to 9.
            c2.timeToPulse = new TimeSpan(0, 0, randomGen.Next(4, 10));
            c2.DamagePerSecToShip = DamagePerSec;
            allClouds.Add(c2);

            CloudPos = SafeCenter + (SafeGridSize.X / 2 + SafeCloudSize.X / 2) * Vector3.UnitX + SafeGridSize.Y / 2 * Vector3.UnitY;
            GlowingCloud c3 = new GlowingCloud(myGame, CloudPos, SafeCloudSize, 0.5f);
            c3.timeToPulse = new TimeSpan(0, 0, randomGen.Next(4, 10));
            c3.DamagePerSecToShip = DamagePerSec;
            allClouds.Add(c3);

            CloudPos = SafeCenter + SafeGridSize.X / 2 * Vector3.UnitX - (SafeGridSize.Y / 2 + SafeCloudSize.Y / 2) * Vector3.UnitY;
            GlowingCloud c4 = new GlowingCloud(myGame, CloudPos, SafeCloudSize, 0.5f);
            c4.timeToPulse = new TimeSpan(0, 0, randomGen.Next(4, 10));
            c4.DamagePerSecToShip = DamagePerSec;
            allClouds.Add(c4);

            CloudPos = SafeCenter - (SafeGridSize.X / 2 + SafeCloudSize.X / 2) * Vector3.UnitX - SafeGridSize.Y / 2 * Vector3.UnitY;
            GlowingCloud c5 = new GlowingCloud(myGame, CloudPos, SafeCloudSize, 0.5f);
            c5.timeToPulse = new TimeSpan(0, 0, randomGen.Next(4, 10));
            c5.DamagePerSecToShip = DamagePerSec;
            allClouds.Add(c5);


            // Rynth
            Vector3 pos;
            // Rynths
            pos = GetPositionOnGrid(6, 6, 1f, 1f);
            // These four use a 6 by 6 grid argument, while the indigo Rynth below is placed with 5
            // by 5.
            allRynths.Add(new BlueRynth(myGame, pos, Vector2.One));
            pos = GetPositionOnGrid(6, 6, 6f, 6f);
            allRynths.Add(new GreenRynth(myGame, pos, Vector2.One));
            pos = GetPositionOnGrid(6, 6, 1f, 6f);
            allRynths.Add(new RedRynth(myGame, pos, Vector2.One));
            pos = GetPositionOnGrid(6, 6, 6f, 1f);
            allRynths.Add(new YellowRynth(myGame, pos, Vector2.One));
            pos = GetPositionOnGrid(5, 5, 3f, 1f);
            allRynths.Add(new IndigoRynth(myGame, pos, Vector2.One));




            SpawnerZone z = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnShelterAtCenter, 1f);
            // One shelter is spawned at the center of the safe area every 17 seconds.
            z.TimeBetweenSpawns = new TimeSpan(0, 0, 17);
            allSpawnZone.Add(z);

            // Loaded only when missing. DisposeForRestart keeps the reference, so a restart reuses
            // it, while Dispose clears it and forces a fresh load.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level13InstructionsHD");
            }

        }
        
        //---------------------------------------------
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (BasicRynth r in allRynths)
            {
                r.Dispose();
            }
            allRynths.Clear();
            if (textureInstructions != null) { textureInstructions = null; }

        }
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            foreach (BasicRynth r in allRynths)
            {
                r.Dispose();
            }
            allRynths.Clear();
        }

        //---------------------------------------------
        public override void Draw()
        {
            base.Draw();

            foreach(BasicRynth r in allRynths)
            {
                r.Draw();
            }

        }
        //---------------------------------------------
        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth r in allRynths)
            {
                r.Draw();
            }

        }
        //---------------------------------------------
        public override void Update(GameTime elapsedTime)
        {

            // Rynths move only while the level is running. The base update still runs in every
            // state.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth r in allRynths)
                {
                    r.Update(elapsedTime);
                }
            }
            base.Update(elapsedTime);

        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
           
            
        }
        //---------------------------------------------
        public override bool isLevelFinished()
        {
            // Starts true, so an empty Rynth list counts as a win. Any single Rynth with bIsInCell
            // set makes the result false; four out and one in returns false.
            bool hasWon = true;
            // if rynths are not in their cells
            foreach (BasicRynth r in allRynths)
            {
                if (r.bIsInCell)
                    hasWon = false;
            }

            return hasWon;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level14(myGame);
        }
        //---------------------------------------------
        public override Vector3 GetShipSpawnPoint()
        {
            // Same X and Y as SafeCenter, so the ship starts inside the square the clouds
            // surround, with Z kept at 0.
            return Center + new Vector3(2f, 2f, 0);
        }
    }

}
