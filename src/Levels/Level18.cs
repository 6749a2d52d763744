/*
 * Sets up a later level with five rynths at fixed grid positions, a bonus spawner around the ship
 * and nine glowing clouds that patrol back and forth between pairs of grid points. Each cloud
 * deals twice its default damage to the ship. The level finishes when no rynth remains in its
 * cell, and it then creates Level19. Rynths are updated only while the level is running, and the
 * ship spawns 10 units below the level centre.
 */
using Peldaro.Gameplay;
using Microsoft.Xna.Framework;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;
using System.Collections.Generic;

namespace Peldaro.Levels
{
    public class Level18 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();

        public Level18(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();

            // Bonus spawner placed around the ship; the meaning of the two arguments depends on
            // the base implementation.
            CreateBonusSpawnerAroundShip(4, 2);

            Vector3 posInOneCell;
            posInOneCell = GetPositionOnGrid(6, 9, 3.5f, 3);
            allRynths.Add(new BlueRynth(myGame, posInOneCell, Vector2.One));
            posInOneCell = GetPositionOnGrid(6, 9, 6, 9);
            allRynths.Add(new GreenRynth(myGame, posInOneCell, Vector2.One));
            posInOneCell = GetPositionOnGrid(6, 9, 1f, 8);
            allRynths.Add(new RedRynth(myGame, posInOneCell, Vector2.One));
            posInOneCell = GetPositionOnGrid(6, 9, 1, 1);
            allRynths.Add(new YellowRynth(myGame, posInOneCell, Vector2.One));
            posInOneCell = GetPositionOnGrid(6, 9, 6, 1);
            allRynths.Add(new IndigoRynth(myGame, posInOneCell, Vector2.One));
			// Every cloud shares one size, 1.4 times the grid cell size given by
			// GetSizeFromGrid(7, 5), along with one squish factor and one patrol speed.
			Vector2 sizeCloud = 1.4f*GetSizeFromGrid(7,5);
			float sizeFactor = 0.6f;
			float cloudSpeed = 0.12f;
			
			//here comes the magic numbers (ahead)
			CreateCloudPatrol(GetPositionOnGrid(7,5,0,1.5f),GetPositionOnGrid(7,5,7,1.5f), cloudSpeed, sizeCloud, sizeFactor);
			CreateCloudPatrol(GetPositionOnGrid(7,5,7,2.5f),GetPositionOnGrid(7,5,1,2.5f), cloudSpeed, sizeCloud, sizeFactor);
			CreateCloudPatrol(GetPositionOnGrid(7,5,1,3.5f),GetPositionOnGrid(7,5,7,3.5f), cloudSpeed, sizeCloud, sizeFactor);
			CreateCloudPatrol(GetPositionOnGrid(7,5,8,5),GetPositionOnGrid(7,5,1,5), cloudSpeed, sizeCloud, sizeFactor);
			CreateCloudPatrol(GetPositionOnGrid(7,5,1,6),GetPositionOnGrid(7,5,1,1), cloudSpeed, sizeCloud, sizeFactor);
			CreateCloudPatrol(GetPositionOnGrid(7,5,2.5f,4.5f),GetPositionOnGrid(7,5,2.5f,1), cloudSpeed, sizeCloud, sizeFactor);
			CreateCloudPatrol(GetPositionOnGrid(7,5,4,6),GetPositionOnGrid(7,5,4,1), cloudSpeed, sizeCloud, sizeFactor);
			CreateCloudPatrol(GetPositionOnGrid(7,5,5.5f,4.5f),GetPositionOnGrid(7,5,5.5f,1), cloudSpeed, sizeCloud, sizeFactor);
			CreateCloudPatrol(GetPositionOnGrid(7,5,7,6),GetPositionOnGrid(7,5,7,1), cloudSpeed, sizeCloud, sizeFactor);
			
            if (textureInstructions == null)
                textureInstructions = myGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images/Level18InstructionsHD");
        }
		/// <summary>
		/// Builds one glowing cloud at the start point, doubles its damage per second to the ship
		/// and sets it to patrol toward the end point. It then registers the cloud in the base
		/// level's cloud list, which the base level owns.
		/// </summary>
		private void CreateCloudPatrol(Vector3 startPosition, Vector3 endPosition, float patrolSpeed, Vector2 cloudSize, float squishFactor)
		{
			GlowingCloud cloud = new GlowingCloud(myGame, startPosition, cloudSize, squishFactor);
			// For example, a cloud with a default of 5 damage per second deals 10 here.
			cloud.DamagePerSecToShip *= 2f;
			cloud.SetPatrol(startPosition, endPosition, patrolSpeed);
			allClouds.Add(cloud);
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            allRynths.Clear();
            // Only the reference is cleared; the texture itself stays with the content manager
            // that loaded it.
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        public override void DisposeForRestart()
        {
            // Restart clears the rynths so that StartLevel can add them again; the clouds are
            // handled by the base level.
            base.DisposeForRestart();
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            allRynths.Clear();
        }

		public override void Draw()
		{
			base.Draw();
			foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }
		}
		public override void DrawDebug()
		{
			base.DrawDebug();
			foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }
		}

        public override void Update(GameTime elapsedTime)
        {
			// Unlike Level1, the rynths are updated before the base update and only in the
			// LevelRunning state.
			if(myState == LevelState.LevelRunning)
			{
				foreach (BasicRynth rynth in allRynths)
				{
					rynth.Update(elapsedTime);
				}
			}
            base.Update(elapsedTime);
        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
		}
		
		public override bool isLevelFinished()
        {
            bool areRynthsDead = true;

            foreach (BasicRynth rynth in allRynths)
            {
                // Any rynth still in its cell keeps the level going; an empty list counts as
                // finished.
                if (rynth.bIsInCell == true)
                    areRynthsDead = false;
            }
            return areRynthsDead;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level19(myGame);
        }
		
		public override Vector3 GetShipSpawnPoint()
        {
            // The ship starts 10 units below the level centre on the Y axis.
            return Center - 10 * Vector3.UnitY;
        }
    }
}
