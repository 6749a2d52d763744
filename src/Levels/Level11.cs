/*
 * Builds and runs a level in which five colored Rynths sit among a grid of pulsing glowing clouds
 * while a spawner releases Peepe enemies. The constructor calls StartLevel, which lays out the
 * clouds, Rynths, spawner and instruction texture. Update, Draw and removal pass over the Rynth
 * and Peepe lists in addition to LevelBase's own work, and new Peepe instances arrive through
 * AddNewPeepe. The level counts as finished when no Rynth still reports bIsInCell, and Level12
 * follows it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;
using Peldaro.Procedural_Graphics;
using Peldaro.Tools;

namespace Peldaro.Levels
{
    public class Level11 : LevelBase
    {
        /// <summary>
        /// Created in StartLevel before any cloud is added, because
        /// addCloudFromPositionWithRandomPulse draws each pulse delay from it.
        /// </summary>
        private Random randomGen;

        public List<BasicRynth> allRynths = new List<BasicRynth>();
        /// <summary>
        /// Filled through AddNewPeepe; entries flagged RemoveFromWorld are disposed and dropped in
        /// RemoveEntitiesFromWorld.
        /// </summary>
        public List<PeepeTheVicious> allPeepe = new List<PeepeTheVicious>();

        public Level11(Peldaro in_game) : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();
            BuildHDLevel();

            CreateBonusSpawnerAroundShip(5, 2);
            
            randomGen = new Random();
            // On the 5×5 grid, clouds fill cells x 2–4 of row 1, x 1–5 of rows 2 to 4 and x 2–4 of
            // row 5, 21 clouds in all; the four corner cells (1,1), (5,1), (1,5) and (5,5) get
            // none.
            Vector3 tempPosCloud = GetPositionOnGrid(5, 5, 2f, 1f);
            // Each cloud is 2.5% smaller than the 5×5 cell size returned by GetSizeFromGrid.
            Vector2 cloudSize = 0.975f * GetSizeFromGrid(5, 5);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 3f, 1f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 4f, 1f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 1f, 2f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);
            
            tempPosCloud = GetPositionOnGrid(5, 5, 2f, 2f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);
            
            tempPosCloud = GetPositionOnGrid(5, 5, 3f, 2f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 4f, 2f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);
           
            tempPosCloud = GetPositionOnGrid(5, 5, 5f, 2f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 1f, 3f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 2f, 3f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 3f, 3f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 4f, 3f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 5f, 3f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 1f, 4f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);
            
            tempPosCloud = GetPositionOnGrid(5, 5, 2f, 4f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);
            
            tempPosCloud = GetPositionOnGrid(5, 5, 3f, 4f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 4f, 4f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);
            
            tempPosCloud = GetPositionOnGrid(5, 5, 5f, 4f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);
           
            tempPosCloud = GetPositionOnGrid(5, 5, 2f, 5f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 3f, 5f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);

            tempPosCloud = GetPositionOnGrid(5, 5, 4f, 5f);
            addCloudFromPositionWithRandomPulse(tempPosCloud, cloudSize, this.myGame);
            
            // Blue Rynth
            Vector3 tempPosRynth = GetPositionOnGrid(5, 5, 1f, 1f);
            // Blue and Green take the two corner cells of row 1 that the clouds leave free.
            allRynths.Add(new BlueRynth(myGame, tempPosRynth, Vector2.One));

            // Green Rynth
            tempPosRynth = GetPositionOnGrid(5, 5, 5f, 1f);
            allRynths.Add(new GreenRynth(myGame, tempPosRynth, Vector2.One));

            // Red Rynth
            tempPosRynth = (GetPositionOnGrid(5, 5, 3f, 1f) + GetPositionOnGrid(5, 5, 3f, 2f)) / 2f;
            // Red starts at the midpoint between cells (3,1) and (3,2), then shifts left by half a
            // cloud width.
            tempPosRynth.X = tempPosRynth.X - cloudSize.X / 2f;
            allRynths.Add(new RedRynth(myGame, tempPosRynth, Vector2.One));

            // Yellow Rynth
            tempPosRynth = (GetPositionOnGrid(5, 5, 3f, 4f) + GetPositionOnGrid(5, 5, 3f, 5f)) / 2f;
            // Yellow uses the midpoint of cells (3,4) and (3,5), shifted toward larger X by a
            // third of a cloud width.
            tempPosRynth.X = tempPosRynth.X + cloudSize.X / 3f;
            allRynths.Add(new YellowRynth(myGame, tempPosRynth, Vector2.One));

            // Indigo Rynth
            tempPosRynth = GetPositionOnGrid(5, 5, 5f, 5f);
            // Indigo starts at corner cell (5,5) and moves a third of a cloud height toward
            // smaller Y.
            tempPosRynth.Y = tempPosRynth.Y - cloudSize.Y / 3f;
            allRynths.Add(new IndigoRynth(myGame, tempPosRynth, Vector2.One));

            // Spawns Peepe enemies over the safe area, at most 10 of them, one every 600 ms.
            SpawnerZone mySpawnerZone = new SpawnerZone(myGame, this, this.BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnPeepeLevel3, 0f);
            mySpawnerZone.maxSpawn = 10;
            mySpawnerZone.TimeBetweenSpawns = new TimeSpan(0, 0, 0, 0, 600);
            allSpawnZone.Add(mySpawnerZone);

            // Loaded only when no texture is set; Dispose clears the reference again.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level11InstructionsHD");
            }
        }

        private void addCloudFromPositionWithRandomPulse(Vector3 positionCloud, Vector2 size, Peldaro myGame)
        {
            GlowingCloud myPatrolCloud = new GlowingCloud(myGame, positionCloud, size, 0.6f);
            // Next(3, 12) excludes 12, so each cloud pulses every 3 to 11 whole seconds, with the
            // delay chosen separately for each cloud.
            myPatrolCloud.timeToPulse = new TimeSpan(0, 0, randomGen.Next(3, 12));
            allClouds.Add(myPatrolCloud);
        }

        /// <summary>
        /// After the base disposal, both entity lists are disposed item by item and cleared, and
        /// then the instructions texture reference is dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Dispose();
            }
            foreach (PeepeTheVicious aPeepe in allPeepe)
            {
                aPeepe.Dispose();
            }
            allRynths.Clear();
            allPeepe.Clear();
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }
        /// <summary>
        /// Handles the Rynth and Peepe lists the same way as Dispose, but does not itself clear
        /// textureInstructions.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Dispose();
            }
            foreach (PeepeTheVicious aPeepe in allPeepe)
            {
                aPeepe.Dispose();
            }
            allRynths.Clear();
            allPeepe.Clear();
        }
        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Draw();
            }
            foreach (PeepeTheVicious aPeepe in allPeepe)
            {
                aPeepe.Draw();
            }
        }
        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Draw();
            }
            foreach (PeepeTheVicious aPeepe in allPeepe)
            {
                aPeepe.DrawDebug();
            }
        }
        public override void Update(GameTime elapsedTime)
        {   
            // Rynths and Peepe move only while the level is running, and base.Update runs after
            // them in every state.
            if (this.myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth aRynth in allRynths)
                {
                    aRynth.Update(elapsedTime);
                }
                foreach (PeepeTheVicious aPeepe in allPeepe)
                {
                    aPeepe.Update(elapsedTime);
                }
            }
            base.Update(elapsedTime);
        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
            // The index steps back after RemoveAt, so the element that slides into slot i is
            // checked too.
            for (int i = 0; i < allPeepe.Count; i++)
            {
                // Each flagged Peepe is disposed before it is taken out of the list.
                if (allPeepe[i].RemoveFromWorld)
                {
                    this.allPeepe[i].Dispose();
                    allPeepe.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// New Peepe instances added here are updated, drawn and pruned together with the rest of
        /// allPeepe.
        /// </summary>
        public override void AddNewPeepe(PeepeTheVicious newPeepe)
        {
            allPeepe.Add(newPeepe);
        }

        public override int GetPeepeCount()
        {
            return allPeepe.Count;
        }

        public override bool isLevelFinished()
        {
            // Starts as true, so a level with no Rynths counts as finished; any Rynth still in its
            // cell makes the result false, and the loop keeps scanning without changing that
            // outcome.
            bool bResult = true;

            foreach (BasicRynth aRynth in allRynths)
            {
                if (aRynth.bIsInCell)
                {
                    bResult = false;
                }
            }
            return bResult;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level12(myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship spawns 24 units toward −X and 15 units toward −Y from the level center.
            return this.Center + (-15f) * Vector3.UnitY - 24f * Vector3.UnitX;
        }
    }
}
