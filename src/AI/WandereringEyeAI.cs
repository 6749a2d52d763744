/*
 * Spins an enemy at a steady rate while it drifts along a separate travel direction that bounces
 * off whatever it collides with. The spin drives the rendered rotation and the Orientation vector,
 * whereas movement uses Direction, which is copied from Orientation once at construction and
 * afterwards changes only by reflection on a hit.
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
    public class WandereringEyeAI : BasicAI
    {
        public const float RotationSpeedBase = 1.5f;
        private Vector3 _nextPositionBeforeCollision;
        PhysicObject2D possibleColObj; //Hacky Hack
        float _angleDirection;
        Vector3 Direction;
        Vector2 wallSize;
        Vector3 unitY = Vector3.UnitY;
        Vector3 unitX = Vector3.UnitX;

        public float RotationSpeedPerSec;

        public WandereringEyeAI(EnnemyBasic in_myself)
            : base(in_myself)
        {
            RotationSpeedPerSec = RotationSpeedBase;
            Direction = myself.Orientation;
        }

        /// <summary>
        /// Only the spin rate is restored; the current angle and travel direction keep their
        /// values.
        /// </summary>
        public override void Reset()
        {
            RotationSpeedPerSec = RotationSpeedBase;
        }

        public override void initAI()
        {
            // Heading angle minus a quarter turn gives the model's Z rotation: an orientation of
            // (0,1) gives atan2 = π/2 and so a rotation of 0, and Update adds the quarter turn
            // back to rebuild Orientation.
            _angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
            _angleDirection = _angleDirection - (float)Math.PI / 2;

            myself.SetRotation(-(float)Math.PI / 2, 0, _angleDirection);
            myself.SetPosition(myself.GetPosition());

        }

        public override bool Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);
            // Spin is in radians per real second, so at the base rate of 1.5 a full turn takes
            // about 4.2 seconds.
            _angleDirection += RotationSpeedPerSec * (float)elapsedTime.ElapsedRealTime.TotalSeconds;
            myself.SetRotation(-(float)Math.PI / 2, 0, _angleDirection);
            myself.Orientation.X = (float)Math.Cos(_angleDirection + Math.PI / 2);
            myself.Orientation.Y = (float)Math.Sin(_angleDirection + Math.PI / 2);
            _nextPositionBeforeCollision = myself.GetPosition() + myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * Direction;
            possibleColObj = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
            if (possibleColObj == null)
            {
                myself.SetPosition(_nextPositionBeforeCollision);

            }
            else
            {
                // For a hit object wider than tall, the Y component of Direction flips; otherwise
                // the X component flips. The eye does not move on the tick it hits.
                wallSize = possibleColObj.GetSize();
                if (wallSize.X > wallSize.Y)
                {
                    Vector3.Reflect(ref Direction, ref unitY, out Direction);
                }

                else
                {
                    Vector3.Reflect(ref Direction, ref unitX, out Direction);
                }

            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // The last wall hit belongs to the world, so only the reference is dropped.
                possibleColObj = null;
            }
        }
    }
}
