/*
 * Sets up and runs a level with five Rynths on a 9×9 grid, three patrolling clouds that deal
 * double damage, and a spawner of explosion enemies. The constructor calls StartLevel, which
 * places everything and loads the instruction texture. Update and Draw pass over the Rynth list in
 * addition to LevelBase's own work. The level is finished when no Rynth still reports bIsInCell,
 * and Level23 follows it.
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
using Peldaro.Procedural_Graphics;
using Peldaro.Tools;

namespace Peldaro.Levels
{
    public class Level22 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();

        public Level22(Peldaro in_game) : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();
            BuildHDLevel();

            CreateSimpleBonusSpawner();

            // BlueRynth
            Vector3 blueRynthSpawn = GetPositionOnGrid(9, 9, 9f, 1f);
            // Blue, Green, Red and Yellow sit at the four corners of a rectangle spanning grid x
            // 6–9 and y 1–4.
            allRynths.Add(new BlueRynth(myGame, blueRynthSpawn, Vector2.One));

            // GreenRynth
            Vector3 greenRynthSpawn = GetPositionOnGrid(9, 9, 9f, 4f);
            allRynths.Add(new GreenRynth(myGame, greenRynthSpawn, Vector2.One));

            // RedRynth
            Vector3 redRynthSpawn = GetPositionOnGrid(9, 9, 6f, 1f);
            allRynths.Add(new RedRynth(myGame, redRynthSpawn, Vector2.One));

            // YellowRynth
            Vector3 yellowRynthSpawn = GetPositionOnGrid(9, 9, 6f, 4f);
            allRynths.Add(new YellowRynth(myGame, yellowRynthSpawn, Vector2.One));

            // IndigoRynth
            Vector3 indigoRynthSpawn = GetPositionOnGrid(9, 9, 7.5f, 2.5f);
            // Indigo at (7.5, 2.5) is the exact center of that rectangle, being the midpoint of 6
            // and 9 and of 1 and 4.
            allRynths.Add(new IndigoRynth(myGame, indigoRynthSpawn, Vector2.One));

            // The clouds use a coarser 2×2 grid, and its cell size also sets each cloud's size.
            Vector2 cloudSize = GetSizeFromGrid(2, 2);
            float cloudSqueeze = 0.4f;
            float cloudSpeed = 0.06f;
            // Each cloud starts at its patrol start point. The three patrols run (0,1)→(2,1),
            // (1,2)→(2,1) and (2,1)→(2,3), all at speed 0.06 and squeeze 0.4.
            CreateCloudPatrol(GetPositionOnGrid(2, 2, 0f, 1f), GetPositionOnGrid(2, 2, 0f, 1f), GetPositionOnGrid(2, 2, 2f, 1f), cloudSpeed, cloudSize, cloudSqueeze);
            CreateCloudPatrol(GetPositionOnGrid(2, 2, 1f, 2f), GetPositionOnGrid(2, 2, 1f, 2f), GetPositionOnGrid(2, 2, 2f, 1f), cloudSpeed, cloudSize, cloudSqueeze);
            CreateCloudPatrol(GetPositionOnGrid(2, 2, 2f, 1f), GetPositionOnGrid(2, 2, 2f, 1f), GetPositionOnGrid(2, 2, 2f, 3f), cloudSpeed, cloudSize, cloudSqueeze);

            SpawnerZone mySpawnerZone = new SpawnerZone(myGame, this, this.BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionLevel4, 0.25f);
            // No maxSpawn is set here, so the spawner keeps the SpawnerZone default; spawns come
            // every 1.5 seconds.
            mySpawnerZone.TimeBetweenSpawns = new TimeSpan(0, 0, 0, 0, 1500);
            allSpawnZone.Add(mySpawnerZone);

            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level22InstructionsHD");
            }
        }
        private void CreateCloudPatrol(Vector3 cloudStartPos, Vector3 startPosition, Vector3 endPosition, float patrolSpeed, Vector2 cloudSize, float squishFactor)
        {
            GlowingCloud myPatrolCloud = new GlowingCloud(myGame, cloudStartPos, cloudSize, squishFactor);
            // Both damage values are doubled from whatever GlowingCloud set at construction,
            // before the patrol is configured.
            myPatrolCloud.DamagePerSecToShip *= 2f;
            myPatrolCloud.DamagePerTickToShadows *= 2f;
            myPatrolCloud.SetPatrol(startPosition, endPosition, patrolSpeed);
            allClouds.Add(myPatrolCloud);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Dispose();
            }
            allRynths.Clear();
            // Only Dispose clears the instructions texture reference; DisposeForRestart leaves it
            // in place.
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Dispose();
            }
            allRynths.Clear();
        }
        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Draw();
            }
        }
        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Draw();
            }
        }
        public override void Update(GameTime elapsedTime)
        {   
            // Rynths update only while the level is running, and LevelBase's update follows in
            // every state.
            if (this.myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth aRynth in allRynths)
                {
                    aRynth.Update(elapsedTime);
                }
            }
            base.Update(elapsedTime);
        }

        public override void RemoveEntitiesFromWorld()
        {
            // This level keeps no extra entity list to prune, so removal defers entirely to the
            // base.
            base.RemoveEntitiesFromWorld();
        }
        public override bool isLevelFinished()
        {
            // Starts as true, so an empty Rynth list also counts as finished, and any Rynth still
            // in its cell makes the result false.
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
            nextLevel = new Level23(myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship spawns 10 units toward −Y from the level center.
            return this.Center - 10f * Vector3.UnitY;
        }
    }
}
