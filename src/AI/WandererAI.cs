/*
 * Steers an enemy toward the nearest contestant and moves it unless the world reports a collision
 * at the new spot. Reset gives each instance its own random turn factor and speed. initAI lines up
 * the model rotation with the starting orientation. Update runs one of two states: Normal chases
 * the cached target, while JustHitWall first turns toward a stored orientation, then moves, and
 * returns to Normal once its accumulated time passes one second. The owner must be a Wanderer,
 * because its cone center and base speed are read through casts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Peldaro.Ennemies;
using Peldaro.Tools;

namespace Peldaro.AI
{
    public class WandererAI : BasicAI
    {
        #region Attributes
        public enum PeepeState
        {
            Normal,
            JustHitWall
        }

        /// <summary>
        /// Guards the one-time creation of the shared static Random, so every instance draws from
        /// one generator.
        /// </summary>
        static bool IsInit = false;
        /// <summary>
        /// Candidate position for this frame; it is committed only when the world reports no
        /// collision there.
        /// </summary>
        Vector3 _nextPositionBeforeCollision;

        Vector3 _wantedOrientation;
        float _angleDirection;

        const double percentChangeOrientation = 0.05;
        const double percentChangeToWatcher = 0.001;

        PeepeState CurrentState;

        Vector2 positionToChargeTo;

        static Random myRandomGenerator;

        public TimeSpan timeStateHitWall = new TimeSpan(0,0,0,1,0);
        public TimeSpan timeStateWatcher = new TimeSpan(0, 0, 0, 10, 0);
        public TimeSpan timeLastStateChange = TimeSpan.Zero;

        /// <summary>
        /// Picked on the first Normal update after Reset and kept until the next Reset, even if
        /// another contestant comes closer.
        /// </summary>
        private Contestant contestantFollowing;
        private float myTurnSpeedLerp;
        #endregion

        #region Methods

        #region Initialization
        public WandererAI(EnnemyBasic in_myself)
            : base(in_myself)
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
            // Turn factor lies in [0.0025, 0.1025) and speed factor in [0.85, 1.25); a roll of 0.5
            // gives 0.0525 and 1.05 times baseSpeed.
            myTurnSpeedLerp =  0.0025f + (float)myRandomGenerator.NextDouble() * 0.1f;
            myself.Speed = ((Wanderer)myself).baseSpeed * (0.85f + (float)myRandomGenerator.NextDouble() * 0.4f);
        }

        public override void initAI()
        {
            _wantedOrientation = myself.Orientation;
            CurrentState = PeepeState.Normal;
            // Facing +Y gives atan2 of π/2, so the angle is 0; facing +X gives 0, so the angle is
            // -π/2.
            _angleDirection = (float)(Math.Atan2((double)myself.Orientation.Y, (double)myself.Orientation.X));
            _angleDirection -= (float)(Math.PI * 0.5);
            myself.SetRotation((float)(-Math.PI * 0.5), 0, _angleDirection);
        }

        #endregion
        public override bool Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);

            if (CurrentState == PeepeState.Normal)
            {
                #region Compute angle to update position
                if (contestantFollowing == null)
                    contestantFollowing = myself.Game.myWorld.GetClosestContestant(myself.GetCenter());

                // The aim vector starts at the Wanderer's cone center with Z set to 0, not at the
                // body position.
                Vector3 position = contestantFollowing.mySpaceShip.GetCenter();
                Vector3 eyePosition = new Vector3(((Wanderer)myself).coneCenter.X, ((Wanderer)myself).coneCenter.Y, 0);
                Vector3 toPerso = position - eyePosition;

                // Real elapsed seconds divided by 10 and this instance's random factor both go to
                // MathTool's Lerp, so instances turn at different rates.
                myself.Orientation = MathTool.Get().Lerp(myself.Orientation, toPerso,
                    ((float)elapsedTime.ElapsedRealTime.TotalSeconds / 10.0f), myTurnSpeedLerp);

                // Normalizing makes each step's length depend only on Speed, however far away the
                // target is.
                myself.Orientation.Normalize();

                _angleDirection = (float)(Math.Atan2((double)myself.Orientation.Y, (double)myself.Orientation.X));
                _angleDirection -= (float)(Math.PI * 0.5);
                myself.SetRotation((float)(-Math.PI * 0.5), 0, _angleDirection);
                #endregion

                #region update position If no collision
                // Speed is per millisecond of game time: at Speed 0.006, a 16 ms frame moves 0.096
                // units along Orientation.
                _nextPositionBeforeCollision = myself.GetPosition() + myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation;

                // On a hit the enemy stays put this frame, and neither state nor orientation
                // changes.
                PhysicObject2D Hit = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                if (Hit == null)
                {
                    myself.SetPosition(_nextPositionBeforeCollision);
                }
                #endregion
            }

            if (CurrentState == PeepeState.JustHitWall)
            {
                Vector3 deltaOrientation = this._wantedOrientation - myself.Orientation;
                float deltaOrientationAngle = deltaOrientation.Length();
                // Turns until the vector distance to the stored orientation is at most 0.1, and
                // only then moves.
                if (deltaOrientationAngle > 0.1f)
                {
                    myself.Orientation = MathTool.Get().Lerp(myself.Orientation, _wantedOrientation,
                        myself.AngularSpeed, (float)percentChangeOrientation);

                    myself.Orientation.Normalize();

                    _angleDirection = (float)(Math.Atan2((double)myself.Orientation.Y, (double)myself.Orientation.X));
                    _angleDirection -= (float)(Math.PI * 0.5);
                    myself.SetRotation((float)-(Math.PI * 0.5), 0, _angleDirection);
                }
                else
                {
                    
                    _nextPositionBeforeCollision = myself.GetPosition() +
                        myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation;

                    PhysicObject2D Hit = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                    if (Hit == null)
                    {
                        myself.SetPosition(_nextPositionBeforeCollision);
                    }
                }

                // Time accumulates only in this state; once it exceeds timeStateHitWall (1 s), the
                // next Update runs Normal.
                timeLastStateChange += elapsedTime.ElapsedGameTime;
                if (timeLastStateChange.CompareTo(timeStateHitWall) > 0)
                {
                    CurrentState = PeepeState.Normal;
                }
            }

            // Always returns true; the base result is not used.
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }




}
