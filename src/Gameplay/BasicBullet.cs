/*
 * Runs a small spinning bullet fired from a ship. On each Update it steps forward by speed times
 * frame time, and asks the world for a collision at the next position. It checks wanderers' vision
 * cones directly, and explodes into a burst of shared particles when it hits something. A bullet
 * is built once, then put into play with SetInWorld; IsInWorld goes false on a hit or after five
 * seconds. The explosion particle system is static and shared, so InitializeBulletParticles must
 * run before any bullet explodes.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Procedural_Graphics;
using Peldaro.Abilities;
using Peldaro.Ennemies;
using Peldaro.Tools;
using Peldaro.Particles;

namespace Peldaro.Gameplay
{
    public class BasicBullet : GameplayObject2D
    {
        /// <summary>
        /// Creates the single explosion particle system for all bullets; Explode uses it, so this
        /// must run before the first hit.
        /// </summary>
        public static void InitializeBulletParticles(Game in_Game)
        {
            particles = new BulletExplodeParticles(in_Game, in_Game.Content);
            in_Game.Components.Add(particles);
        }

        public static void UpdateBulletParticles(GameTime elapsedTime)
        {
            particles.SetCamera(Camera.Get().LookAtMatrix, Camera.Get().ProjectionMatrix);
        }

        public static BasicEffect basicBulletEffect;
        public static Random randomGenerator;

        GameplayObject2D myShip;
        float angleRotate;
        public float Power = 5f;
        public bool IsInWorld;

        Vector2 position2D;
        private Vector3 _nextPositionBeforeCollision;
        private bool toDestroy;

        private QuadEffect myDisplay2D;

        private static BulletExplodeParticles particles;

        private TimeSpan timeCurrentLive;
        /// <summary>
        /// After five seconds alive, Update takes the bullet out of play without an explosion.
        /// </summary>
        private TimeSpan timeMaxToLive = TimeSpan.FromSeconds(5f);

        public BasicBullet(GameplayObject2D in_ship, Vector3 in_direction)
            : base(in_ship.Game, in_ship.GetPosition(), new Vector2(0.5f))
        {
            // The first bullet built creates the shared Random; later bullets reuse it.
            if (!isInit)
            {
                randomGenerator = new Random();
                isInit = true;
            }
            IsInWorld = false;
            timeCurrentLive = System.TimeSpan.Zero;

            myShip = in_ship;
            Orientation = in_direction;
            // Speed in units per millisecond of game time; Update multiplies it by elapsed ms,
            // giving about 27.8 units per second for a unit-length Orientation.
            Speed = 1f / 36f;
            angleRotate = 0f;

            // We create the bullet display
            myDisplay2D = new QuadEffect(Game, Position, Size, WeaponBasic.texWhiteBullet, false);

            // We create the collision detection
            myPhysics = new List<PhysicObject2D>();
            PhysicObject2D newCollision = new PhysicObject2D(Game, GetPosition(), GetSize(), this);
            myPhysics.Add(newCollision);

            // The ship is cast to SpaceShip to get its muzzle, so any other GameplayObject2D here
            // throws an invalid cast exception.
            SetPosition(((SpaceShip)myShip).GetShootingPoint());
            // Re-applies the current size so the display quad, created above, gets the same size.
            SetSize(GetSize());
        }

        /// <summary>
        /// Puts the bullet back into play from the ship's muzzle along a new direction and restarts
        /// its five-second lifetime.
        /// </summary>
        public void SetInWorld(GameplayObject2D in_ship, Vector3 in_direction)
        {
            myShip = in_ship;
            Orientation = in_direction;
            SetPosition(((SpaceShip)myShip).GetShootingPoint());
            IsInWorld = true;
            timeCurrentLive = System.TimeSpan.Zero;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);

            if (myDisplay2D != null)
            {
                // The quad is placed at the centre minus half the size, so with size 0.5 it starts
                // 0.25 left and 0.25 below the centre and stays centred on the bullet.
                myDisplay2D.SetPosition(GetCenter() - new Vector3(GetSize() / 2f, 0f));
            }
        }
        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
            if (myDisplay2D != null)
            {
                myDisplay2D.SetSize(newSize);
            }
        }

        public override bool Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);

            // update the display
            myDisplay2D.Update(elapsedTime);

            timeCurrentLive += elapsedTime.ElapsedGameTime;

            // The 2D position is taken before this frame's move, so the wanderer cone test uses
            // where the bullet was.
            position2D.X = GetPosition().X;
            position2D.Y = GetPosition().Y;

            angleRotate += 0.1f;

            // Next position for this frame, e.g. a 16 ms frame moves 16/36 ≈ 0.44 units along
            // Orientation.
            _nextPositionBeforeCollision = GetPosition() + Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * Orientation;
            // Any collision result means a hit: the bullet explodes where it stands and does not
            // move this frame.
            PhysicObject2D collisionDetection = Game.myWorld.Collide(this, _nextPositionBeforeCollision, true, true, false, false);
            if (collisionDetection == null)
            {
                // Test direct sur les Wanderer dans allWanderer
                foreach (var wanderer in Wanderer.allWanderer)
                {
                    // Each in-world wanderer whose cone triangle holds the bullet gets the hit;
                    // the loop does not stop, so several wanderers can be hit in one frame, and
                    // the bullet still moves afterwards.
                    if (wanderer.IsInWorld && MathTool.Get().IsInsideTriangle(position2D, wanderer.coneCenter, wanderer.coneLeft, wanderer.coneRight))
                    {
                        wanderer.OnCollision(this);
                        IsInWorld = false;
                        Explode();
                    }
                }

                SetPosition(_nextPositionBeforeCollision);
            }
            else
            {
                Explode();
                IsInWorld = false;
            }


            // if the time of live is up we destroy the bullet
            if (timeCurrentLive.CompareTo(timeMaxToLive) > 0)
            {
                // Expiry only clears IsInWorld; no particles are emitted.
                IsInWorld = false;
            }

            // Returns true in every case.
            return true;
        }

        public override void Draw()
        {
            // Queues the quad for the blend pass instead of drawing it directly.
            BlendManager.Get().addQuadEffectToBlendQueue(myDisplay2D);
            base.Draw();
        }

        private void Explode()
        {
            IsInWorld = false;
            // Seven particles at the centre, each given velocity -10 times Orientation, so they
            // fly back along the path.
            for (int i = 0; i < 7; ++i)
            {
                particles.AddParticle(GetCenter(), -10f * Orientation);
            }

        }

        #region Rainbow
        public static bool isInit = false;
        public static float rainbowIndex = 0f;
        #endregion Rainbow
    }
}
