/*
 * Runs the ship's weapon on a fixed, shared pool of bullets. The pool is filled once by
 * InitializeAllBullets, and firing reuses any bullet not currently in the world rather than
 * allocating. Update reads the right stick, fires a three-bullet spread while the cooldown allows,
 * then advances only the active bullets. Draw renders the same active subset. The static list must
 * be initialized before any instance updates or draws.
 */
using System;
using Microsoft.Xna.Framework;
using Peldaro.Gameplay;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Peldaro.Abilities
{
    //Ship's weapon
    public class WeaponBasic : Ability
    {
        /// <summary>
        /// Static pool shared by every WeaponBasic instance; its size is fixed at initialization
        /// and never grows.
        /// </summary>
        public static List<BasicBullet> allBullets;
        public static Texture2D texWhiteBullet;
        public Vector3 ShootDirection = Vector3.Zero;
        /// <summary>
        /// Rotations of plus and minus 0.05 radians about Z that fan the side shots of ShootThree
        /// around the aimed direction.
        /// </summary>
        private Quaternion rotationSmallPos = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, 0.05f);
        private Quaternion rotationSmallNeg = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -0.05f);
        private Vector2 linePos;

        public WeaponBasic(SpaceShip in_ship, Peldaro in_Game)
            : base(in_ship, AbilityType.Active, in_Game)
        {
            // Cooldown of 100 ms, so at most about ten volleys per second.
            cooldown = new TimeSpan(0, 0, 0, 0, 100);
        }
		
		public static void InitializeAllBullets(Peldaro in_game, int nbToInit, GameplayObject2D ship)
		{
			// Replaces any previous pool, so bullets created earlier are no longer updated or
			// drawn.
			allBullets = new List<BasicBullet>();
            texWhiteBullet = in_game.Content.Load<Texture2D>("Images/Bullet");
			
			for(int i = 0; i < nbToInit ; i++)
			{
				allBullets.Add(new BasicBullet(ship, Vector3.Zero));
			}
		}
		
		public static void RemoveAllBulletFromWorld()
		{
			foreach(BasicBullet bullet in allBullets)
			{
				bullet.IsInWorld = false;
			}
		}
		
		/// <summary>
		/// Reuses the first bullet not in the world; returns false when all are active, in which
		/// case the shot is dropped.
		/// </summary>
		public static bool CreateBullet(GameplayObject2D ship, Vector3 Orientation)
		{
			foreach(BasicBullet bullet in allBullets)
			{
				if(bullet.IsInWorld == false)
				{
					bullet.SetInWorld(ship, Orientation);
					return true;
				}
			}
			
			return false;
		}
		
        public override void Draw()
        {
			foreach(BasicBullet bullet in allBullets)
			{
				if(bullet.IsInWorld)
				bullet.Draw();
			}
        }
		
        public override void DrawInfosOnScreen()
        {
        }

        public override void Update(GameTime elapsedTime, InputAll shipInput)
        {
            base.Update(elapsedTime, shipInput);

            //if a direction is pressed and the ability isn't in cooldown, shoot !
            if (isAbilityUsable() && shipInput.rightStick != Vector2.Zero)
            {
                ShootDirection.X = shipInput.rightStick.X;
                ShootDirection.Y = shipInput.rightStick.Y;
                ShootDirection.Normalize();
                ShootThree(ShootDirection);
            }
			
			// Bullets keep moving even while the weapon cannot fire.
			foreach(BasicBullet bullet in allBullets)
			{
				if(bullet.IsInWorld)
				bullet.Update(elapsedTime);
			}
        }

        private void ShootSimple(Vector3 in_Direction)
        {
            Shoot(in_Direction);
        }

        private void ShootThree(Vector3 in_Direction)
        {
            Shoot(in_Direction);
            Shoot(Vector3.Transform(in_Direction, rotationSmallPos));
            Shoot(Vector3.Transform(in_Direction, rotationSmallNeg));
        }

        public void Shoot(Vector3 Direction)
        {
			// The result of CreateBullet is ignored, so the cooldown still starts when the pool is
			// exhausted.
			CreateBullet(abilityOwner, Direction);
            AbilityUsed();
        }
		
		public override bool isAbilityUsable()
        {
			// Firing is disabled for the whole of the eye challenge level, whatever the cooldown
			// state.
			if(Game.myWorld.myLevel is Levels.LevelChallengeEye)
				return false;
			else
				return base.isAbilityUsable();
		}
    }
}
