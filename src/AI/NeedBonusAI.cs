/*
 * Drives a Wanderer enemy that hunts shadow bonuses. Each Update first checks whether a bonus is
 * touched or seen in the view cone. It then picks the nearest bonus still in the world, wanders
 * toward a random spawn-zone point when there is none, or keeps steering toward the bonus it has
 * chosen. Steering and movement follow one pattern: the orientation is lerped toward the target
 * over a ten-second turn timer and turned into a Z rotation, and a step is taken only when the
 * world reports no collider at the next position. Each bonus taken widens the view cone and raises
 * Level, and at LevelTransform the enemy's AI is swapped for a ShadowerAI.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Gameplay;
using Peldaro.Tools;
using Peldaro.Ennemies;

namespace Peldaro.AI
{
    public class NeedBonusAI : BasicAI
    {
        private const double percentChangeOrientation = 0.05;
        private const double percentChangeToWatcher = 0.001;
        private Vector3 _nextPositionBeforeCollision;
        private Vector3 _wantedOrientation;
        private float _angleDirection;



        public enum PeepeState
        {
            WaitingForBonus,
            GoingToBonus,
            JustHitWall
        }

        /// <summary>
        /// Pickup counter; it starts at 1 and Reset sets it back to 1. With LevelTransform at 3,
        /// the second pickup brings it to 3 and triggers the switch to ShadowerAI.
        /// </summary>
        private int Level = 1;
        private int LevelTransform = 3;
        /// <summary>
        /// Wander destination, where Vector3.Zero means none; Update picks a fresh spawn-zone point
        /// whenever this is zero.
        /// </summary>
        private Vector3 positionToGoTo = Vector3.Zero;
        /// <summary>
        /// Distance from the cone center at which the wander destination counts as reached and is
        /// cleared.
        /// </summary>
        private float distStop =1.0f;
        private PeepeState CurrentState;
        public TimeSpan timeStateHitWall = new TimeSpan(0, 0, 0, 1, 0);
        public TimeSpan timeStateWatcher = new TimeSpan(0, 0, 0, 10, 0);
        public TimeSpan timeLastStateChange = TimeSpan.Zero;
        private Vector2 positionToChargeTo;

        /// <summary>
        /// Shared by all instances and created once, by the first constructor call, guarded by the
        /// static IsInit flag.
        /// </summary>
        static Random myRandomGenerator;


        /// <summary>
        /// Bonus currently targeted; null when none has been chosen.
        /// </summary>
        private ShadowBonus shadowBonusGoingTo = null;




        /// <summary>
        /// Steering happens only while timeTurnCurrent stays below this span; after that the
        /// orientation is left as it is and the enemy keeps moving straight.
        /// </summary>
        private TimeSpan timeToTurn = TimeSpan.FromSeconds(10.0);
        private TimeSpan timeTurnCurrent = TimeSpan.Zero;
        /// <summary>
        /// Per-instance flag for InitPos, separate from the static IsInit used by the constructor.
        /// </summary>
        private bool bIsInit = false;

        public NeedBonusAI(EnnemyBasic in_myself)
            : base(in_myself)
        {
            if (!IsInit)
            {
                myRandomGenerator = new Random();
                IsInit = true;
            }
        }

        /// <summary>
        /// Returns to the starting state: no target, waiting, Level back to 1. Growth of the view
        /// cone from earlier pickups is not undone here.
        /// </summary>
        public override void Reset()
        {
            CurrentState = PeepeState.WaitingForBonus;
            shadowBonusGoingTo = null;
            Level = 1;
        }

        public override void initAI()
        {
            _wantedOrientation = myself.Orientation;

            CurrentState = PeepeState.WaitingForBonus;

            // Rotation convention used throughout: the Z angle is atan2(y, x) minus pi/2. So an
            // orientation of (0, 1, 0) gives atan2 = pi/2 and a Z rotation of 0, while (1, 0, 0)
            // gives -pi/2.
            this._angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
            this._angleDirection -= MathHelper.PiOver2;
            this.myself.SetRotation(-MathHelper.PiOver2, 0.0f, this._angleDirection);
        }


        private void InitPos()
        {
            // Re-applies the current position through SetPosition once, on the first Update, then
            // marks this instance initialised.
            this.myself.SetPosition(myself.GetPosition());
            bIsInit = true;
        }

        private static bool IsInit = false;

        public override bool Update(GameTime elapsedTime)
        {

            if (!bIsInit)
            {
                this.InitPos();
            }

            base.Update(elapsedTime);
            // A bonus touched or seen this frame has already received OnCollision inside
            // CheckBonusInRange. Here the view cone grows by 30 percent in both distance and angle
            // (a distance of 10 becomes 13), and UpdateCone rebuilds the triangle used by later
            // checks.
            if (CheckBonusInRange())
            {
                (myself as Wanderer).viewDistance *= 1.3f;
                (myself as Wanderer).viewAngle *= 1.3f;
                (myself as Wanderer).UpdateCone();

                // Clearing the target and returning to WaitingForBonus lets the block below pick
                // the nearest remaining bonus in this same frame.
                this.shadowBonusGoingTo = null;
                CurrentState = PeepeState.WaitingForBonus;

                ++this.Level;

                // Level starts at 1, so with LevelTransform 3 the second pickup puts a ShadowerAI
                // on the same enemy; the rest of this Update still runs for this instance.
                if (Level >= LevelTransform)
                {
                    this.myself.AI = new ShadowerAI(this.myself);
                    this.Dispose();
                }

            }


            if (CurrentState == PeepeState.WaitingForBonus)
            {
                // A new target is searched for only when there is none or the current one is
                // disappearing.
                if (this.shadowBonusGoingTo == null ||
                    this.shadowBonusGoingTo.stateBonus == ShadowBonus.BonusState.Disappearing)
                {
                    float lenght = Single.MaxValue;
                    float templenght = 0.0f;

                    ShadowBonus tempBonus = null;
                    // Linear scan for the nearest InWorld bonus, measured from the enemy's
                    // position to the bonus center; a tie keeps the earlier bonus because the
                    // comparison is strict.
                    foreach (var bonus in myself.Game.myWorld.myLevel.allBonus)
                    {
                        if (bonus.stateBonus == ShadowBonus.BonusState.InWorld)
                        {
                            templenght = (myself.GetPosition() - bonus.GetCenter()).Length();
                            if (templenght < lenght)
                            {
                                lenght = templenght;
                                tempBonus = bonus;
                            }
                        }
                    }


                    if (tempBonus != null)
                    {
                        this.shadowBonusGoingTo = tempBonus;
                        this.timeTurnCurrent = TimeSpan.Zero;
                        this.CurrentState = PeepeState.GoingToBonus;

                    }
                    else
                    {
                        // With no bonus available the enemy wanders. A destination is taken from
                        // the first spawn zone only when none is set and at least one zone exists.
                        if (this.positionToGoTo == Vector3.Zero && myself.Game.myWorld.myLevel.allSpawnZone.Count > 0)
                        {
                            this.positionToGoTo = myself.Game.myWorld.myLevel.allSpawnZone[0].getRandomSpawnPosition();
                            this.timeTurnCurrent = TimeSpan.Zero;
                        }

                        if (this.positionToGoTo != Vector3.Zero)
                        {
                            Vector3 conePos = new Vector3((myself as Wanderer).coneCenter.X, (myself as Wanderer).coneCenter.Y, 0.0f);
                            // Distance to the destination is measured from the view cone's center,
                            // not from the enemy's position, with Z forced to 0.
                            Vector3 directionToLook = this.positionToGoTo - conePos;
                            float dist = directionToLook.Length();
                            if (dist < this.distStop)
                            {
                                this.positionToGoTo = Vector3.Zero;
                                this.timeTurnCurrent = TimeSpan.Zero;
                            }
                            else
                            {
                                // Turn progress is the fraction of timeToTurn spent so far: after
                                // 2.5 s of real time, Percent is 2500 / 10000 = 0.25, which is
                                // passed to MathTool's Lerp as the blend amount. From Percent 1
                                // on, no more steering happens until the timer is reset.
                                this.timeTurnCurrent += elapsedTime.ElapsedRealTime;
                                float Percent = (float)(timeTurnCurrent.TotalMilliseconds / timeToTurn.TotalMilliseconds);
                                if (Percent < 1)
                                {
                                    directionToLook.Normalize();

                                    myself.Orientation = MathTool.Get().Lerp(myself.Orientation, directionToLook, Percent, 0.005f);
                                    myself.Orientation.Normalize();
                                    this._angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
                                    this._angleDirection -= MathHelper.PiOver2;
                                    this.myself.SetRotation(-MathHelper.PiOver2, 0.0f, this._angleDirection);
                                }
                                
                                // Step length is Speed times the frame's game time in
                                // milliseconds, so Speed is in units per millisecond. If Collide
                                // finds anything, the enemy stays where it is this frame and tries
                                // again next frame.
                                this._nextPositionBeforeCollision = myself.GetPosition() + (myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation);

                                PhysicObject2D collider = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                                if (collider == null)
                                {
                                    this.myself.SetPosition(this._nextPositionBeforeCollision);
                                }
                            }


                        }

                        // Reached only when no bonus exists, so the target stays null while
                        // wandering.
                        this.shadowBonusGoingTo = null;
                    }
                }

            }

            // Runs after the waiting block, so a target chosen above gets its first steering step
            // in the same frame.
            if (CurrentState == PeepeState.GoingToBonus)
            {
                if (this.shadowBonusGoingTo != null &&
                    this.shadowBonusGoingTo.stateBonus == ShadowBonus.BonusState.InWorld)
                {
                    this.timeTurnCurrent += elapsedTime.ElapsedRealTime;
                    float Percent = (float)(timeTurnCurrent.TotalMilliseconds / timeToTurn.TotalMilliseconds);
                    if (Percent < 1)
                    {
                        Vector3 directionToLook = this.shadowBonusGoingTo.GetCenter();
                        Vector3 conePos = new Vector3((myself as Wanderer).coneCenter.X, (myself as Wanderer).coneCenter.Y, 0.0f);

                        directionToLook -= conePos;
                        directionToLook.Normalize();

                        myself.Orientation = MathTool.Get().Lerp(myself.Orientation, directionToLook, Percent, 0.005f);
                        myself.Orientation.Normalize();
                        this._angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
                        this._angleDirection -= MathHelper.PiOver2;
                        this.myself.SetRotation(-MathHelper.PiOver2, 0.0f, this._angleDirection);
                    }

                    this._nextPositionBeforeCollision = myself.GetPosition() + (myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation);

                    PhysicObject2D collider = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                    if (collider == null)
                    {
                        this.myself.SetPosition(this._nextPositionBeforeCollision);
                    }

                }
                else
                {
                    // The target was taken or is no longer InWorld; next frame the waiting block
                    // searches again.
                    this.CurrentState = PeepeState.WaitingForBonus;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true on the first InWorld bonus, in list order, that is within 1 unit of the
        /// enemy, or within viewDistance and inside the cone triangle. It calls that bonus's
        /// OnCollision first, so at most one bonus is taken per frame.
        /// </summary>
        private bool CheckBonusInRange()
        {
            float minDist = 1.0f;

            float lenght = 0.0f;

            Vector2 pos = Vector2.Zero;

            // myself must be a Wanderer: for any other type the as-cast gives null and this read
            // throws.
            float viewDistance = (myself as Wanderer).viewDistance;

            foreach (var bonus in myself.Game.myWorld.myLevel.allBonus)
            {
                if (bonus.stateBonus == ShadowBonus.BonusState.InWorld)
                {
                    lenght = (myself.GetPosition() - bonus.GetCenter()).Length();
                    if (lenght < minDist)
                    {
                        bonus.OnCollision(this.myself);
                        return true;
                    }
                    else if (lenght <= viewDistance)
                    {
                        // Only the X and Y of the bonus center are tested against the cone
                        // triangle; bonuses farther than viewDistance never reach this test.
                        pos.X = bonus.GetCenter().X;
                        pos.Y = bonus.GetCenter().Y;
                        if (MathTool.Get().IsInsideTriangle(pos,
                            (myself as Wanderer).coneCenter, (myself as Wanderer).coneLeft, (myself as Wanderer).coneRight))
                        {
                            bonus.OnCollision(this.myself);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
