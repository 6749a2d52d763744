/*
 * Steers one enemy toward the nearest contestant and moves it along its facing each frame, or, in
 * the wall-hit state, first turns toward a wanted facing and then moves. Update drives everything:
 * it picks a target when none is held, eases Orientation toward it, derives the model's Z rotation
 * from Orientation, then proposes a next position and commits it only when the world reports no
 * collision. Reset and initAI both return the state to Normal; initAI also copies Orientation into
 * _wantedOrientation and aligns the model rotation with it.
 */
using System;
using Microsoft.Xna.Framework;

using Peldaro.Tools;

namespace Peldaro.AI
{
    public class MiniPeepeAI : BasicAI
    {
        public enum PeepeState
        {
            Normal,
            JustHitWall
        }

        private const double percentChangeOrientation = 0.05;
        private const double percentChangeToWatcher = 0.001;
        public TimeSpan timeStateHitWall = new TimeSpan(0, 0, 0, 1, 0);
        public TimeSpan timeStateWatcher = new TimeSpan(0, 0, 0, 10, 0);

        public TimeSpan timeLastStateChange = TimeSpan.Zero;

        private Vector3 _nextPositionBeforeCollision;
        private Vector3 _wantedOrientation;
        private float _angleDirection;
        private PeepeState CurrentState;
        private Vector2 positionToChargeTo;

        /// <summary>
        /// Shared by all instances; IsInit makes only the first constructor create the Random.
        /// </summary>
        private static bool IsInit = false;
        private static Random myRandomGenerator;

        /// <summary>
        /// Chosen by the first Normal-state Update and kept until Reset clears it, so the enemy
        /// keeps chasing the same contestant even if another one becomes closer.
        /// </summary>
        Contestant contestantFollowing;

        public MiniPeepeAI(Ennemies.EnnemyBasic in_myself) : base(in_myself)
        {
            if (!IsInit)
            {
                myRandomGenerator = new Random();
                IsInit = true;
            }
        }

        public override void Reset()
        {
            CurrentState = PeepeState.Normal;
            contestantFollowing = null;
        }

        public override void initAI()
        {
            _wantedOrientation = myself.Orientation;
            CurrentState = PeepeState.Normal;
            // Atan2 gives the angle of Orientation measured from +X, and subtracting PiOver2 makes
            // a facing of +Y map to zero; for example (1,0,0) gives 0 − π/2 = −π/2, and (0,1,0)
            // gives π/2 − π/2 = 0.
            _angleDirection = (float)(Math.Atan2(myself.Orientation.Y, myself.Orientation.X));
            _angleDirection -= MathHelper.PiOver2;
            myself.SetRotation(-MathHelper.PiOver2, 0, _angleDirection);
        }

        public override bool Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);

            if (CurrentState == PeepeState.Normal)
            {
                    if (contestantFollowing == null)
                    {
                        contestantFollowing = myself.Game.myWorld.GetClosestContestant(myself.GetCenter());
                    }

                    Vector3 contestantPosition = contestantFollowing.mySpaceShip.GetCenter();
                    // Aims from the MiniPeepe cone center rather than from GetCenter, with Z
                    // forced to 0; the cast throws InvalidCastException if myself is not a
                    // MiniPeepe.
                    Vector3 myCenter = new Vector3(((Ennemies.MiniPeepe)this.myself).coneCenter.X, ((Ennemies.MiniPeepe)this.myself).coneCenter.Y, 0);
                    Vector3 requiredOrientation = contestantPosition - myCenter;
                    
                    myself.Orientation = MathTool.Get().Lerp(myself.Orientation, requiredOrientation, 0.003f, 0.005f);
                    // Normalizing here means the step below is scaled only by Speed and elapsed
                    // time.
                    myself.Orientation.Normalize();

                    _angleDirection = (float)(Math.Atan2(myself.Orientation.Y, myself.Orientation.X));
                    _angleDirection -= MathHelper.PiOver2;
                    myself.SetRotation(-MathHelper.PiOver2, 0, _angleDirection);


                    // The step is Speed × elapsed milliseconds along the unit Orientation; for
                    // example, Speed 0.01 over a 16 ms frame moves 0.16 units.
                    _nextPositionBeforeCollision = this.myself.GetPosition() + myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation;

                    PhysicObject2D collided = myself.Game.myWorld.Collide(myself, this._nextPositionBeforeCollision);

                    // On a collision the enemy stays where it is for this frame, though the
                    // rotation change above still applies.
                    if (collided == null)
                    {
                        this.myself.SetPosition(_nextPositionBeforeCollision);
                    }
            }

            if (CurrentState == PeepeState.JustHitWall)
            {
                Vector3 lerpOrientation = this._wantedOrientation - myself.Orientation;
                float length = lerpOrientation.Length();

                // The enemy turns in place while its facing is more than 0.1 away from
                // _wantedOrientation (measured as the length of the difference vector), and moves
                // only once it is within that margin.
                if (length > 0.1f)
                {
                    myself.Orientation = MathTool.Get().Lerp(myself.Orientation, _wantedOrientation, myself.AngularSpeed, (float)percentChangeOrientation);
                    myself.Orientation.Normalize();

                    _angleDirection = (float)(Math.Atan2(myself.Orientation.Y, myself.Orientation.X));
                    _angleDirection -= MathHelper.PiOver2;
                    myself.SetRotation(-MathHelper.PiOver2, 0, _angleDirection);
                }
                else
                {
                    _nextPositionBeforeCollision = this.myself.GetPosition() + myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation;

                    PhysicObject2D collided = myself.Game.myWorld.Collide(myself, this._nextPositionBeforeCollision);

                    if (collided == null)
                    {
                        this.myself.SetPosition(_nextPositionBeforeCollision);
                    }
                
                }

                // Time spent in JustHitWall accumulates here, and the state returns to Normal once
                // it strictly exceeds timeStateHitWall (one second).
                timeLastStateChange += elapsedTime.ElapsedGameTime;
                if (timeLastStateChange.CompareTo(timeStateHitWall) > 0)
                {
                    this.CurrentState = PeepeState.Normal;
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
