/*
 * Owns the current level and the player contestant and drives them each frame. Update runs Init
 * once and rechecks the pad connection. It then updates the contestant before the level: fully
 * while the level is running, otherwise only through RefreshTriangle. Enumerating the world yields
 * the first contestant only while its pad is connected, and every contestant query, draw pass and
 * ship collision goes through that enumeration. Collide tests an object's intended destination
 * against walls and optional object groups, fires OnCollision on both sides of the first hit and
 * returns it. myLevel is public and is not assigned here, so it must be set before Update or Draw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Procedural_Graphics;
using Peldaro.Levels;
using Peldaro.Tools;
using Peldaro.Abilities;
using Peldaro.Ennemies;

namespace Peldaro.Environment
{
    public class World : IEnumerable
    {
        /// <summary>
        /// Created by Init for PlayerIndex.One; the camera follows its ship and the bullet pool is
        /// built against that ship.
        /// </summary>
        private Contestant MyContestant1;
		private Contestant MyContestant2;
		private Contestant MyContestant3;
		private Contestant MyContestant4;
        public LevelBase myLevel;
        private Peldaro myGame;

        /// <summary>
        /// Makes Init run its setup once; Draw and DrawAfterPostProcess do nothing until it is set.
        /// </summary>
        bool IsInit = false;

		private Random ranGen;

        public World(Peldaro in_Game)
        {
			myGame = in_Game;
			
            // The camera singleton is set up here so it already exists when Init hands it the ship
            // to follow.
            Camera.Get().Initialize(myGame);
			ranGen = new Random();
        }

        /// <summary>
        /// Releases the level and the ship of each contestant that exists; the null checks skip
        /// contestants that were never created.
        /// </summary>
        public void Destroy()
        {
            if (myLevel != null)
                myLevel.Dispose();

			if (MyContestant1 != null)
			{
				MyContestant1.mySpaceShip.Dispose();
			}
			if (MyContestant2 != null)
			{
				MyContestant2.mySpaceShip.Dispose();
			}
			if (MyContestant3 != null)
			{
				MyContestant3.mySpaceShip.Dispose();
			}
			if (MyContestant4 != null)
			{
				MyContestant4.mySpaceShip.Dispose();
			}
        }


		public void Init()
        {
            if (!IsInit)
            {
                IsInit = true;

				// Contestants
				MyContestant1 = new Contestant(myGame, PlayerIndex.One);
				// Reads the connection now so the enumeration, which yields this contestant only
				// when connected, is right before the first Update.
				MyContestant1.CheckIfConnected();
				Camera.Get().setObjToFollow(MyContestant1.mySpaceShip);

				// The bullet pool of 100 is built against the first contestant's ship, connected
				// or not, so a game started with the pad unplugged still gets its bullets.
				WeaponBasic.InitializeAllBullets(myGame, 100, MyContestant1.mySpaceShip);
				BasicBullet.InitializeBulletParticles(myGame);
            }
        }

        /// <summary>
        /// Dereferences MyContestant1, so Init must have run first; while the pad is unplugged the
        /// enumeration is empty and every loop over the world does nothing.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (MyContestant1.IsConnected())
                yield return MyContestant1;
        }

        public Contestant GetMainContestant()
        {
            if (MyContestant1.IsConnected())
                return MyContestant1;

            return null;
        }

        public Contestant GetRandomContestant()
        {
            int numContestant = GetNumberContestant();
			// Random.Next excludes its upper bound, so this yields 1..count; with a count of 1 it
			// is always 1, and the loop returns the first enumerated contestant, or null when the
			// enumeration is empty.
			int chosenIndex= ranGen.Next(1, numContestant+1);
			if (chosenIndex > numContestant)
			{
				chosenIndex = numContestant;
			}

			int i = 1;
			foreach (Contestant cont in this)
			{
				if (i == chosenIndex)
				{
					return cont;
				}
				i++;
			}
			return null;
        }

		/// <summary>
		/// Linear scan by distance from each ship's GetCenter; the strict comparison keeps the
		/// earlier contestant on a tie, and null comes back when nothing is enumerated.
		/// </summary>
		public Contestant GetClosestContestant(Vector3 ToThisPosition)
		{
			float closestValue = float.PositiveInfinity;
			Contestant closestCont = null;
			float distToEnnemy = 0f;

			foreach (Contestant cont in this)
			{
				distToEnnemy = (cont.mySpaceShip.GetCenter() - ToThisPosition).Length();
                
				if (distToEnnemy < closestValue)
				{
					closestValue = distToEnnemy;
					closestCont = cont;
				}
			}
			return closestCont;
		}

        public int GetNumberContestant()
        {
            return 1;
        }

        public void Update(GameTime elapsedTime)
        {
            if (!IsInit)
                Init();
                
            // Rechecked every frame, so plugging in or pulling a pad changes what the enumeration
            // yields from this frame on.
            MyContestant1.CheckIfConnected();

            // Outside the running state contestants do not move, but RefreshTriangle still runs
            // for them.
            if (myLevel.myState == LevelBase.LevelState.LevelRunning)
            {
                foreach (Contestant cont in this)
                    cont.Update(elapsedTime);
            }
            else
            {
                foreach (Contestant cont in this)
                    cont.RefreshTriangle();
            }

            myLevel.Update(elapsedTime);
        }

        public void Draw()
        {
            if (IsInit)
            {
                myLevel.Draw();

				foreach (Contestant cont in this)
					cont.Draw();

                // The blend manager is drawn after the level and the contestants.
                BlendManager.Get().Draw();
            }
        }
		public void DrawAfterPostProcess()
		{
			if (IsInit)
			{
				myLevel.DrawAfterPostProcess();
				foreach (Contestant cont in this)
					cont.DrawAfterPostProcess();
			}
		}

		/// <summary>
		/// Has no IsInit guard, so it needs Init and myLevel in place; contestants use their normal
		/// Draw here.
		/// </summary>
		public void DrawDebug()
		{
			ShadowManager.Get().DrawDebug();
			myLevel.DrawDebug();

			foreach (Contestant cont in this)
				cont.Draw();
		}


		public PhysicObject2D Collide(GameplayObject2D objWantToMove, Vector3 posDestination)
		{
			// With every flag set to true, only walls are tested.
			return Collide(objWantToMove, posDestination, true, true, true, true);
		}
		/// <summary>
		/// This method test the object Against most of the object in the world.
		/// </summary>
		/// <param name="objWantToMove"></param>
		/// <param name="posDestination"></param>
		/// <returns></returns>
		public PhysicObject2D Collide(GameplayObject2D objWantToMove, Vector3 posDestination, bool IgnoreShips, bool IgnoreBonus, bool IgnoreWanderingEyes, bool IgnoreClouds)
		{
			// Groups are tested in a fixed order: walls, then bonuses, ships, wandering eyes and
			// clouds. Walls are tested whatever the flags say. The first hit stops the search, so
			// an object touching a wall and a bonus at once reaches only the wall.
			PhysicObject2D collisionResult = null;

			foreach (Wall wall in myLevel.allWalls)
			{
				collisionResult = objWantToMove.Collide(wall, posDestination);
				if (collisionResult != null)
				{
					objWantToMove.OnCollision(wall);
					wall.OnCollision(objWantToMove);

					return collisionResult;
				}
			}

			if (!IgnoreBonus)
			{
				foreach (ShadowBonus bonus in myLevel.allBonus)
				{
					collisionResult = objWantToMove.Collide(bonus, posDestination);
					if (collisionResult != null)
					{
						objWantToMove.OnCollision(bonus);
						bonus.OnCollision(objWantToMove);
						return collisionResult;
					}
				}
			}

			if (!IgnoreShips)
			{
				foreach (Contestant cont in this)
				{
					if (cont.IsConnected())
					{
						collisionResult = objWantToMove.Collide(cont.mySpaceShip, posDestination);
						if (collisionResult != null)
						{
							objWantToMove.OnCollision(cont.mySpaceShip);
							cont.mySpaceShip.OnCollision(objWantToMove);
							return collisionResult;
						}
					}
				}
			}

			if (!IgnoreWanderingEyes)
			{
				// Eyes and clouds count only while IsInWorld is set.
				foreach (WandereringEye wanderer in WandereringEye.allWanderer)
				{
					if (wanderer.IsInWorld)
					{
						collisionResult = objWantToMove.Collide(wanderer, posDestination);
						if (collisionResult != null)
						{
							objWantToMove.OnCollision(wanderer);
							wanderer.OnCollision(objWantToMove);
							return collisionResult;
						}
					}
				}
			}

			if (!IgnoreClouds)
			{
				foreach (GlowingCloud cloud in GlowingCloud.allGlowingClouds)
				{
					if (cloud.IsInWorld)
					{
						collisionResult = objWantToMove.Collide(cloud, posDestination);
						if (collisionResult != null)
						{
							objWantToMove.OnCollision(cloud);
							cloud.OnCollision(objWantToMove);
							return collisionResult;
						}
					}
				}
			}
			return null;
		}

		public bool isInsideOneShelter(Vector3 pointToTest)
		{
			return myLevel.isInsideShelter(pointToTest);
		}
    }
}
