/*
 * Moves an enemy straight toward a target every tick, checking the world for a collision at the
 * next position first; the move is applied only when the path is clear, and any hit flags the
 * enemy for removal instead.
 */
using System;


//Added
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Tools;
using Peldaro.Ennemies;

namespace Peldaro.AI
{
    class StupidBlueAI : BasicAI
    {
        private Vector3 _nextPositionBeforeCollision;




        public StupidBlueAI(EnnemyBasic in_myself, GameplayObject2D in_target)
            : base(in_myself)
        {
            target = in_target;
        }

        public override bool Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);

            if (target != null)
            {
                myself.Orientation = target.GetPosition() - myself.GetPosition();
                myself.Orientation.Normalize();
                // Step length scales with elapsed milliseconds, so Speed 0.01 over a 16 ms frame
                // moves 0.16 units along the unit orientation.
                _nextPositionBeforeCollision = myself.GetPosition() + myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation;
                PhysicObject2D possibleColObj;
                possibleColObj = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                if (possibleColObj == null)
                {
                    myself.SetPosition(_nextPositionBeforeCollision);
                }
                else
                {
                    // Whatever object is hit, the enemy does not move on this tick; it is only
                    // flagged through RemoveFromWorld.
                    myself.RemoveFromWorld = true;

                }
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

        }
    }
}
