using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;
using Peldaro.Procedural_Graphics;
using System.Collections.Generic;


namespace Peldaro.Levels
{
    /// <summary>
    /// Freeing the creatures is the win condition: the level ends when no creature is still in its
    /// cell.
    /// </summary>
    public class Level21 : LevelBase
    {
         #region Var

        /// <summary>
        /// Each entry is disposed both on Dispose and on DisposeForRestart.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        /// <summary>
        /// Grows at run time through AddNewPeepe, and entries marked RemoveFromWorld are taken out
        /// in RemoveEntitiesFromWorld.
        /// </summary>
        public List<PeepeTheVicious> allPeepe = new List<PeepeTheVicious>();

        #endregion
        #region Constructor

        /// <summary>
        /// This is the constructor of the Level 21.
        /// </summary>
        public Level21(Peldaro in_game)
            : base(in_game)
        {
            // The level is built from the constructor, so every creature, cloud and spawner exists
            // as soon as the object does.
            StartLevel();
        }

        #endregion

        #region Methods

        /// <summary>
        /// This function starts the level 21.
        /// </summary>
        public override void StartLevel()
        {
            // The base setup runs first; the code below adds to allClouds and allSpawnZone.
            base.StartLevel();


            // The grid and spawner come before the positions below, which are read through
            // GetPositionOnGrid.
            BuildHDLevel();
            CreateSimpleBonusSpawner();

            // Five creatures are placed on a 9 by 9 grid: four in a square around the centre, and
            // one near a corner.
            Vector3 position1 = GetPositionOnGrid(9, 9, 6f, 6f);
            allRynths.Add(new BlueRynth(myGame, position1, Vector2.One));
            Vector3 position2 = GetPositionOnGrid(9, 9, 3f, 3f);
            allRynths.Add(new GreenRynth(myGame, position2, Vector2.One));
            Vector3 position3 = GetPositionOnGrid(9, 9, 3f, 6f);
            allRynths.Add(new RedRynth(myGame, position3, Vector2.One));
            Vector3 position4 = GetPositionOnGrid(9, 9, 6f, 3f);
            allRynths.Add(new YellowRynth(myGame, position4, Vector2.One));
            Vector3 position5 = GetPositionOnGrid(9, 9, 1f, 1f);
            allRynths.Add(new IndigoRynth(myGame, position5, Vector2.One));

            //cloud patrol
            Vector2 cloudSize = new Vector2(10, 10);
            float squishFactor = 0.7f;
            float speed = 0.15f;

            // Each patrol is given a starting point and the two ends of its route. Most routes run
            // along a diagonal of the 6 by 6 grid.
            CreateCloudPatrol(GetPositionOnGrid(5, 5, 2f, 4f),GetPositionOnGrid(6, 6, 0f, 7f), GetPositionOnGrid(6, 6, 7f, 0f), speed, cloudSize, squishFactor);
            CreateCloudPatrol(GetPositionOnGrid(6, 6, 0f, 0f),GetPositionOnGrid(6, 6, 0f, 0f), GetPositionOnGrid(6, 6, 7f, 7f), speed, cloudSize, squishFactor);
            CreateCloudPatrol(GetPositionOnGrid(6, 6, 6f, 1f),GetPositionOnGrid(6, 6, 7f, 0f), GetPositionOnGrid(6, 6, 0f, 7f), speed, cloudSize, squishFactor);
            CreateCloudPatrol(GetPositionOnGrid(5, 5, 3f, 3f),GetPositionOnGrid(6, 6, 7f, 7f), GetPositionOnGrid(6, 6, 0f, 0f), speed, cloudSize, squishFactor);

            float peepeSpeed = 0.0043f;
            float viewAngle = 12f;
            float viewDistance = 17.5f;
            int nbOfPerp = 3;
            float angularSpeed = 0.009f;
            byte alpha = 45;
            // The last argument is 0. The speed, view angle and view distance are in the units the
            // enemy uses.
            PeepeTheVicious newPeep = new PeepeTheVicious(myGame, GetPositionOnGrid(3, 3, 2f, 2f), peepeSpeed, viewAngle, viewDistance, 0.0f);
            newPeep.bSpawnMiniPeepe = true;
            newPeep.nbMiniToSpawn = nbOfPerp;
            newPeep.AngularSpeed = angularSpeed;
            newPeep.changeColor(Color.White, alpha);
            allPeepe.Add(newPeep);

            // Spawns shelters in the safe zone, one every 7.5 seconds.
            SpawnerZone spawnerShelter_old = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnShelterLevel6, 0.8f);
            spawnerShelter_old.TimeBetweenSpawns = new System.TimeSpan(0, 0, 0, 7, 500);
            allSpawnZone.Add(spawnerShelter_old);

            // The instructions texture is loaded only once, so a restart reuses the texture
            // already loaded.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level21InstructionsHD");
            }
        }

        /// <summary>
        /// Every cloud in this level deals twice its default damage per second to the ship.
        /// </summary>
        private void CreateCloudPatrol(Vector3 cloudStartPos, Vector3 startPosition, Vector3 endPosition, float patrolSpeed, Vector2 cloudSize, float squishFactor)
        {
            GlowingCloud cloud = new GlowingCloud(myGame, cloudStartPos, cloudSize, squishFactor);
            cloud.DamagePerSecToShip *= 2;
            cloud.SetPatrol(startPosition, endPosition, patrolSpeed);

            allClouds.Add(cloud);
        }
        /// <summary>
        /// this function dispose resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; then the creatures and enemies, and then the lists
            // are cleared so nothing keeps disposed objects.
            base.Dispose(disposing);
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }

            foreach (PeepeTheVicious peepe in allPeepe)
            {
                peepe.Dispose();
            }

            allPeepe.Clear();
            allRynths.Clear();

            if (textureInstructions != null)
            {
                // The content manager owns the texture, so the field is only set to null; a
                // later StartLevel loads it again.
                textureInstructions = null;
            }
        }

        /// <summary>
        /// this function dispose resources
        /// </summary>
        public override void DisposeForRestart()
        {
            // Unlike Dispose, this keeps the instructions texture, so StartLevel can reuse it on
            // restart.
            base.DisposeForRestart();
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }

            foreach (PeepeTheVicious peepe in allPeepe)
            {
                peepe.Dispose();
            }

            allPeepe.Clear();
            allRynths.Clear();
        }

        /// <summary>
        /// this function draw the game.
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }

            foreach (PeepeTheVicious peepe in allPeepe)
            {
                peepe.Draw();
            }
        }

        /// <summary>
        /// this fonction draw collider for debug.
        /// </summary>
        public override void DrawDebug()
        {
            // Creatures get their normal Draw() here, while enemies get DrawDebug().
            base.DrawDebug();

            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }


            foreach (PeepeTheVicious peepe in allPeepe)
            {
                peepe.DrawDebug();
            }
        }

        /// <summary>
        /// This function updates the ennemies.
        /// </summary>
        /// <param name="elapsedTime"></param>
        public override void Update(GameTime elapsedTime)
        {
            // Creatures and enemies only move while the level is running; the base update runs in
            // every state.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth rynth in allRynths)
                {
                    rynth.Update(elapsedTime);
                }
                foreach (PeepeTheVicious peepe in allPeepe)
                {
                    peepe.Update(elapsedTime);
                }

            }
            base.Update(elapsedTime);
        }

        /// <summary>
        /// this fonction update the physics and and verify if entities must be removed.
        /// </summary>
        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();

            for (int i = 0; i < allPeepe.Count; ++i)
            {
                // Disposed before being removed from the list, so each enemy is disposed only
                // once.
                if (allPeepe[i].RemoveFromWorld)
                {
                    allPeepe[i].Dispose();
                    allPeepe.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// this function return true if the level is finished
        /// </summary>
        /// <returns></returns>
        public override bool isLevelFinished()
        {
            // An empty list counts as finished.
            bool retVal = true;

            foreach (BasicRynth rynth in allRynths)
            {
                // The check continues after the first creature still in its cell; any one of them
                // keeps the level unfinished.
                if (rynth.bIsInCell)
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// this function create the level after this one
        /// </summary>
        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            // Level 22 follows this level.
            nextLevel = new Level22(myGame);
        }

        /// <summary>
        /// this function get the position of the ship in function of the level design.
        /// </summary>
        /// <returns>the position of the ship in function of the level design</returns>
        public override Vector3 GetShipSpawnPoint()
        {
            // The ship spawns 18 units below the centre and 13 units to its left.
            return Center - 18f * Vector3.UnitY - 13f * Vector3.UnitX;
        }

        public override void AddNewPeepe(PeepeTheVicious newPeepe)
        {
            // Enemies added here, for example the small ones spawned by the main enemy, are
            // updated, drawn and disposed with the others.
            allPeepe.Add(newPeepe);
        }

        public override int GetPeepeCount()
        {
            return allPeepe.Count;
        }

        #endregion
    }
}
