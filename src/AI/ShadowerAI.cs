/*
 * Drives a shadow-casting enemy on each Update: it spends a shadow power pool to emit shadow nodes
 * ahead of itself, and when the pool runs low it heads for the nearest shadow bonus in the level
 * to refill. Update first lets CheckBonusInRange consume one bonus that is touching or inside the
 * view cone. It then either spends power or picks a bonus to seek, and steers toward
 * positionToGoTo, falling back to a random point of the first spawn zone when nothing else is
 * targeted. Steering blends the orientation toward the target during a ten-second window, and the
 * enemy moves only if the world reports no collision. The controlled enemy is cast to Wanderer
 * throughout, so it must be one.
 */
using System;
using System.Linq;
using Peldaro.Environment;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Procedural_Graphics;
using Peldaro.Tools;
using Peldaro.Ennemies;
using Peldaro.Gameplay;

namespace Peldaro.AI
{
    public class ShadowerAI : BasicAI
    {
        /// <summary>
        /// Guards the one-time creation of the shared Random, so every instance uses the same
        /// generator.
        /// </summary>
        private static bool IsInit = false;
        /// <summary>
        /// Starting and maximum shadow power; AddShadowPower clamps to it and Reset restores it.
        /// </summary>
        public static float baseShadowPower = 100;

        // Orientation
        private const double percentChangeOrientation = 0.05;
        private Vector3 _nextPositionBeforeCollision;
        private Vector3 _wantedOrientation;
        private float _angleDirection;

        // Watching
        private const double percentChangeToWatcher = 0.001;

        // Shadow management
        public const float speedLoseShadowPower = 3.0f;

        /// <summary>
        /// Current destination, where Vector3.Zero means none, so a target exactly at the origin is
        /// treated as no target and replaced.
        /// </summary>
        Vector3 positionToGoTo;

        private static Random myRandomGenerator;
        public float shadowPower;
        private Vector2 Orientation2D;

        /// <summary>
        /// Turning toward a destination only happens during the first ten seconds after it is
        /// chosen; afterwards t reaches 1 and the orientation stays fixed while the enemy keeps
        /// moving.
        /// </summary>
        private TimeSpan timeToTurn = TimeSpan.FromSeconds(10.0);
        private TimeSpan timeTurnCurrent = TimeSpan.Zero;
        /// <summary>
        /// Arrival radius, measured from the view cone's centre rather than from the body position.
        /// </summary>
        private float distStop = 1.0f;

        public ShadowerAI(EnnemyBasic in_myself)
            : base(in_myself)
        {
            if (!IsInit)
            {
                myRandomGenerator = new Random();
                IsInit = true;
            }
            positionToGoTo = Vector3.Zero;
            shadowPower = baseShadowPower;
        }

        public override void Reset()
        {
            positionToGoTo = Vector3.Zero;
            shadowPower = baseShadowPower;
        }

        public override void initAI()
        {
            _wantedOrientation = myself.Orientation;
            // Heading angle in the XY plane, shifted back a quarter turn before being applied as
            // rotation; e.g. Orientation (0,1,0) gives π/2 − π/2 = 0.
            _angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
            _angleDirection -= (float)(Math.PI / 2.0f);
            myself.SetRotation(-(float)(Math.PI) / 2.0f, 0.0f, _angleDirection);
        }

        /// <summary>
        /// Bonus the enemy is heading to; cleared when a bonus is consumed, and replaced only once
        /// it is null or disappearing.
        /// </summary>
        private ShadowBonus shadowBonusGoingTo;

        public override bool Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);

            // Consuming a bonus in reach refills 25 and drops the current target, so a fresh
            // search happens the next time power is low.
            if (CheckBonusInRange())
            {
                AddShadowPower(25);
                shadowBonusGoingTo = null;
            }

            // Each Update above 5 power costs 1/3 (RemoveShadowPower divides by
            // speedLoseShadowPower) and emits shadows forward; from a full 100 this lasts roughly
            // 285 updates.
            if (shadowPower > 5)
            {
                RemoveShadowPower(1);
                Orientation2D.X = myself.Orientation.X;
                Orientation2D.Y = myself.Orientation.Y;
                ShootShadowsMedium(Orientation2D, 1.0f);
            }
            else if (shadowBonusGoingTo == null || shadowBonusGoingTo.stateBonus == ShadowBonus.BonusState.Disappearing)
            {
                // Shadow Power too low we go back to shadow mass
                float closestDist = float.MaxValue, bonusDist = 0.0f;
                // Nearest bonus still in the world, by distance from the enemy's position to the
                // bonus centre; disappearing bonuses are skipped.
                ShadowBonus pShadowBonus = null;

                foreach (ShadowBonus bonus in myself.Game.myWorld.myLevel.allBonus)
                {
                    if (bonus.stateBonus == ShadowBonus.BonusState.InWorld)
                    {
                        bonusDist = (myself.GetPosition() - bonus.GetCenter()).Length();
                        if (bonusDist < closestDist)
                        {
                            closestDist = bonusDist;
                            pShadowBonus = bonus;
                        }
                    }
                }

                // With no bonus available the current destination is kept; a newly chosen one
                // resets the turn timer so the ten-second turn window starts again.
                if (pShadowBonus != null)
                {
                    shadowBonusGoingTo = pShadowBonus;
                    timeTurnCurrent = TimeSpan.Zero;
                    positionToGoTo = shadowBonusGoingTo.GetCenter();
                }
            }

            // Fallback wander target, a random point of the first spawn zone, used only when no
            // destination is set.
            if (positionToGoTo == Vector3.Zero && myself.Game.myWorld.myLevel.allSpawnZone.Count > 0)
            {
                positionToGoTo = myself.Game.myWorld.myLevel.allSpawnZone[0].getRandomSpawnPosition();
                timeTurnCurrent = TimeSpan.Zero;
            }

            if (positionToGoTo != Vector3.Zero)
            {
                // Distance is taken from the cone centre flattened to Z = 0; arriving within
                // distStop clears the target so the next Update picks another.
                Vector3 coneCenter = new Vector3(((Wanderer)myself).coneCenter.X, ((Wanderer)myself).coneCenter.Y, 0.0f);
                Vector3 directionToLook = positionToGoTo - coneCenter;
                float distance = directionToLook.Length();
                if (distance < distStop)
                {
                    positionToGoTo = Vector3.Zero;
                    timeTurnCurrent = TimeSpan.Zero;
                }
                else
                {
                    timeTurnCurrent += elapsedTime.ElapsedRealTime;
                    // Fraction of the turn window used, e.g. 2.5 s into the 10 s window gives t =
                    // 0.25; turning advances with real time while the movement step below uses
                    // game time.
                    float t = (float)(timeTurnCurrent.TotalMilliseconds / timeToTurn.TotalMilliseconds);
                    if (t < 1.0f)
                    {
                        directionToLook.Normalize();
                        myself.Orientation = MathTool.Get().Lerp(myself.Orientation, directionToLook, t, 0.005f);
                        myself.Orientation.Normalize();
                        _angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
                        _angleDirection -= (float)(Math.PI / 2.0f);
                        myself.SetRotation(-(float)(Math.PI) / 2.0f, 0.0f, _angleDirection);
                    }
                    // The step is speed times elapsed game milliseconds along the normalized
                    // orientation; it is taken only when Collide finds nothing there, otherwise
                    // the enemy stays put this Update.
                    _nextPositionBeforeCollision = myself.GetPosition()
                                                    + this.myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds
                                                    * myself.Orientation;

                    PhysicObject2D pCollider = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                    if (pCollider == null)
                    {
                        myself.SetPosition(_nextPositionBeforeCollision);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns after the first in-world bonus, in list order, that is within 1 unit or within
        /// viewDistance and inside the cone triangle, calling its OnCollision; so at most one bonus
        /// is consumed per call.
        /// </summary>
        private bool CheckBonusInRange()
        {
            float minDist = 1.0f, dist = 0.0f;
            Vector2 tmpPosition = Vector2.Zero;
            float viewDistance = ((Wanderer)myself).viewDistance;
            foreach (ShadowBonus bonus in myself.Game.myWorld.myLevel.allBonus)
            {
                if (bonus.stateBonus == ShadowBonus.BonusState.InWorld)
                {
                    dist = (myself.GetPosition() - bonus.GetCenter()).Length();
                    if (dist < minDist)
                    {
                        bonus.OnCollision(myself);
                        return true;
                    }
                    // The second check is within the viewing cone
                    else if (dist <= viewDistance)
                    {
                        // If it's a valid distance then check also inside the cone
                        tmpPosition.X = bonus.GetCenter().X;
                        tmpPosition.Y = bonus.GetCenter().Y;
                        if (MathTool.Get().IsInsideTriangle(tmpPosition,
                                                                ((Wanderer)myself).coneCenter,
                                                                ((Wanderer)myself).coneLeft,
                                                                ((Wanderer)myself).coneRight))
                        {
                            bonus.OnCollision(myself);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void RemoveShadowPower(float amountToRemove)
        {
            // Clamped at 0; the amount is divided by 3, so RemoveShadowPower(1) lowers power by
            // about 0.333.
            shadowPower = Math.Max(0, shadowPower - (amountToRemove / speedLoseShadowPower));
        }

        public void AddShadowPower(float amountToAdd)
        {
            // Clamped to baseShadowPower, so a refill of 25 at 90 power gives 100.
            shadowPower = Math.Min(baseShadowPower, shadowPower + amountToAdd);
        }

        /// <summary>
        /// Adds two shadow nodes along Direction, one and two Direction-lengths from the body
        /// centre, the farther one stronger (0.25 versus 0.175 times the input strength).
        /// </summary>
        public void ShootShadowsMedium(Vector2 Direction, float strengthFromInput)
        {
            Vector3 centerVect = ((Wanderer)myself).GetCenter();

            Vector2 pos = new Vector2(centerVect.X + Direction.X,
                                            centerVect.Y + Direction.Y);
            Vector2 pos2 = new Vector2(centerVect.X +
                                            2.0f * Direction.X,
                                            centerVect.Y +
                                            2.0f * Direction.Y);


            ShadowManager.Get().AddNode(pos, strengthFromInput * 0.175f, Direction, 6);
            ShadowManager.Get().AddNode(pos2, strengthFromInput * 0.25f, Direction, 6);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
