/*
 * Keeps a fixed static pool of Wanderer enemies that are activated and deactivated instead of
 * created and destroyed. InitializeAllWanderer builds the pool once, and the CreateNewWanderer
 * methods take the first inactive member, reset it through SetInWorld and optionally aim it. The
 * per-frame static helpers update, draw, damage and count the pool, and each member skips work
 * while IsInWorld is false. A Wanderer spawned in "dying" mode loses life on its own over time. On
 * death it leaves the world, plays a sound and notifies the current level.
 */
using System;
using Peldaro.Gameplay;
using Peldaro.AI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Peldaro.Procedural_Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Ennemies
{
	public class Wanderer : PeepeTheVicious
	{
		private const float MiniSpeed = .011f;
		private const float AngleWidth = 2.0f;
		private const float ConeSize = 3.5f;
		private const float Difficulty = 0.0f;
		/// <summary>
		/// Fraction of MaxLife lost per second while dying: 0.1 × 15 = 1.5 life per second, so a
		/// full-life wanderer drains in 10 seconds.
		/// </summary>
		private float lifeLosePercentPerSec = 0.1f;
		
		public static List<Wanderer> allWanderer;
		private static Random myRandomGenerator;
		private bool IsDieing = false;
		public bool IsInWorld = false;
		
		private Wanderer(Peldaro in_game, Vector3 in_pos) : base(in_game, in_pos, MiniSpeed, AngleWidth, ConeSize, Difficulty)
		{
            AngularSpeed = 0.05f;
			// Drops the AI created by the base constructor and installs a WandererAI in its place.
			AI.Dispose();
			IsInWorld = false;
			AI = new WandererAI(this);
			MaxLife = 15f;
            IsDieing = false;
		}
		
		public static void InitializeAllWanderer(Peldaro in_game, int nbToInit)
		{
			myRandomGenerator = new Random();
			allWanderer = new List<Wanderer>();
			
			for(int i = 0; i < nbToInit ; i++)
			{
				allWanderer.Add(new Wanderer(in_game,Vector3.Zero));
			}
		}
		
		public static void RemoveAllWandererFromWorld()
		{
			foreach(Wanderer anemy in allWanderer)
			{
				anemy.IsInWorld = false;
			}
		}
		
		public static bool CreateNewWandererAt(Vector3 position)
		{
			foreach(Wanderer anemy in allWanderer)
			{
				if(anemy.IsInWorld == false)
				{
					anemy.SetInWorld(position);
					return true;
				}
			}
			
			return false;
		}
		
		public static bool CreateNewWandererAtTowardCenter(Vector3 position)
		{
			foreach(Wanderer anemy in allWanderer)
			{
				if(anemy.IsInWorld == false)
				{
					anemy.SetInWorld(position);
					
					// Negating the position gives the direction toward the world origin; for
					// example, a spawn at (4, 0, 0) faces (-1, 0, 0).
					Vector3 _direction = -position;
					_direction.Normalize();
					anemy.Orientation = _direction;
					return true;
				}
			}
			
			return false;
		}

        public static bool CreateNewWandererLookShipAndDie(Vector3 position, Vector3 posShip)
        {
            foreach (Wanderer anemy in allWanderer)
            {
                if (anemy.IsInWorld == false)
                {
                    anemy.SetInWorld(position);

                    Vector3 _direction =  posShip-position;
                    _direction.Normalize();
                    anemy.Orientation = _direction;

                    // Set after SetInWorld, which clears the flag, so that only this spawn path
                    // produces a self-draining wanderer.
                    anemy.IsDieing = true;
            
                    return true;
                }
            }

            return false;
        }

		
		private void SetInWorld(Vector3 position)
		{
			Position = position;
			IsInWorld = true;
            bIsDead = false;
            Life = MaxLife;
            IsDieing = false;
            // Other code may swap the AI while the wanderer is in use, so a reused member gets its
            // wandering AI back before it reappears.
            if (AI is ShadowerAI || AI is NeedBonusAI)
            {
                AI.Dispose();
                AI = new WandererAI(this);
			}
            viewDistance = ConeSize;
            AngularSpeed = .05f;
            viewAngle = AngleWidth;
			// The AI is reset and the view cone rebuilt after speed, angle and distance are
			// restored, so the cone matches the fresh values.
			AI.Reset();
			UpdateCone();
		}
		
		public static void UpdateAllWanderer(GameTime elapsedTime)
		{
			foreach(Wanderer anemy in allWanderer)
			{
				anemy.Update(elapsedTime);
			}
		}

        public static void ApplyShockwaveDamage(Shockwave shock)
        {
            foreach (Wanderer anemy in allWanderer)
            {
                if (anemy.IsInWorld)
                {
                    anemy.DoShockwaveDamage(shock);
                }
            }
        }
		
		public static void DrawAllWanderer()
		{
			foreach(Wanderer anemy in allWanderer)
			{
				anemy.Draw();
			}
		}
		
		public static int Count()
        {
            int count = 0;
            foreach (Wanderer anemy in allWanderer)
            {
                if (anemy.IsInWorld)
                    count++;
            }
			return count;
        }
		
        /// <summary>
        /// Returns false for inactive members without running the base update, so the pool can be
        /// updated as a whole.
        /// </summary>
        public override bool Update(GameTime elapsedTime)
        {
			if(IsInWorld)
			{
				if(IsDieing)
				{
	            Life -= (float)elapsedTime.ElapsedGameTime.TotalSeconds * lifeLosePercentPerSec * MaxLife;
				}
				return base.Update(elapsedTime);
			}
			else return false;
		}
		
		public override void Draw()
        {
			if(IsInWorld)
				base.Draw();
		}
        
        public override void OnCollision(GameplayObject2D otherObj)
        {
			if(otherObj is BasicBullet)
			{
				// Only bullets hurt a wanderer on contact; other collisions are ignored here.
				Life -= ((BasicBullet)otherObj).Power;
			}
		}
		
		public override void OnDeath()
		{
			base.OnDeath();
            IsInWorld = false;
            
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().PlayDeathWanderer();
            }

            Game.myWorld.myLevel.OnEnnemyDead(this);
		}
				
		private float distWandererToShockwave = 0.0f;

        private void DoShockwaveDamage(Shockwave in_shock)
        {
            distWandererToShockwave = (GetCenter() - in_shock.position).Length();
            // Damage applies only inside the ring between the inner and outer radius, with both
            // bounds inclusive; 100 damage exceeds the 15 MaxLife.
            if ((distWandererToShockwave >= in_shock.innerRadius)
                    && (distWandererToShockwave <= in_shock.outerRadius))
            {
                ApplyDamage(100.0f);
            }
        }
		
    }
}
