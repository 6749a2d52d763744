/*
 * Drives one Peepe enemy as a three-state machine, stepped once per Update call. In Normal it
 * drifts forward, slowly turning toward a target heading that is re-randomized now and then, and
 * it scans a view cone for contestants. A blocked move sends it into JustHitWall, and a contestant
 * inside the cone sends it into ChargeOnPlayer. The state blocks are tested one after another
 * rather than as else branches, so a state entered during a frame also runs its own block in that
 * same frame. All instances share one static random generator, which the first constructor call
 * creates.
 */
using System;
using Microsoft.Xna.Framework;
using Peldaro.Ennemies;
using Peldaro.Tools;
using Peldaro.Gameplay;

namespace Peldaro.AI
{
    public class PeepeAI : BasicAI
    {

        /// <summary>
        /// The behaviour modes of Update; inside this class only Update and initAI change the
        /// current one.
        /// </summary>
        public enum PeepeState
        {
            Normal,
            JustHitWall,
            ChargeOnPlayer
        }
        /// <summary>
        /// Chance per Update, once the heading has settled on its target, of picking a fresh random
        /// heading. At 0.05 this happens on average once every 20 updates.
        /// </summary>
        private const double percentChangeOrientation = 0.05;
        private const double percentChangeToWatcher = 0.001;

        /// <summary>
        /// Position proposed for this frame; it is only committed when the world's Collide returns
        /// null for it.
        /// </summary>
        private Vector3 _nextPositionBeforeCollision;
        /// <summary>
        /// Unit heading the peepe turns toward. While the two differ, Orientation is stepped toward
        /// it with MathTool's Lerp each frame.
        /// </summary>
        private Vector3 _wantedOrientation;

        private static System.Random myRandomGenerator;

        /// <summary>
        /// Yaw passed to SetRotation, taken as atan2 of Orientation minus a quarter turn. A heading
        /// of (0,1) gives 0, and (1,0) gives -π/2.
        /// </summary>
        private float _angleDirection;

        private PeepeState CurrentState;
        /// <summary>
        /// Contestant position captured when the charge started; it is not refreshed while
        /// charging.
        /// </summary>
        private Vector2 positionToChargeTo;

        /// <summary>
        /// JustHitWall lasts until strictly more than this much game time has built up, one second
        /// by default.
        /// </summary>
        public TimeSpan timeStateHitWall = new TimeSpan(0, 0, 0, 1, 0);
        public TimeSpan timeStateWatcher = new TimeSpan(0, 0, 0, 10, 0);
        
        /// <summary>
        /// Game time spent in the current JustHitWall spell. It is reset to zero on each wall hit
        /// and only advanced in that state.
        /// </summary>
        public TimeSpan timeLastStateChange = TimeSpan.Zero;

        /// <summary>
        /// Constructor. The first time we enter the constructor, create the random generator shared by all the peepes.
        /// </summary>
        /// <param name="myself"> the EnnemyBasic who belongs to this IA </param>
        public PeepeAI(EnnemyBasic in_myself)
            : base(in_myself)
        {
            // The generator is static, so only the first peepe creates it and every later one
            // reuses it.
            if (!IsInit)
            {
                myRandomGenerator = new System.Random();
                IsInit = true;
            }
        }

        private static bool IsInit = false;//static, so only seen by the all peepe, not one by one.


        public override void initAI()
        {
            // The wanted heading starts equal to the current one, so the peepe does not turn on
            // its first frame.
            _wantedOrientation = myself.Orientation;
            CurrentState = PeepeState.Normal;
            // Same yaw derivation as in Update, so the model faces its initial Orientation
            // straight away.
            _angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);           
            _angleDirection -= (float)(Math.PI / 2);
            myself.SetRotation(-(float)Math.PI / 2, 0, _angleDirection);

        }

        /// <summary>
        /// The main function for this IA. See the action to this documentation (or read this code ?) to know more
        /// about it.
        /// </summary>
        /// <param name="elapsedTime"></param>
        /// <returns></returns>
        public override bool Update(GameTime elapsedTime)
        {

            base.Update(elapsedTime);

            if (CurrentState == PeepeState.Normal)
            {

                // Distance per frame is Speed times elapsed milliseconds. For example, Speed 0.001
                // over 16 ms moves 0.016 units along Orientation.
                _nextPositionBeforeCollision = myself.GetPosition() + myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation;

                Vector3 distDirection = _wantedOrientation - myself.Orientation;
                float distanceBeforetarget = distDirection.Length();
                // Turns only while heading and target differ by more than 0.005. The Lerp result
                // is renormalized so Orientation stays a unit vector.
                if (distanceBeforetarget > 0.005f)
                {
                    myself.Orientation = MathTool.Get().Lerp(myself.Orientation, _wantedOrientation, myself.AngularSpeed, 0.005f);
                    myself.Orientation.Normalize();

                    _angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
                    _angleDirection -= (float)(Math.PI / 2);
                    myself.SetRotation(-(float)Math.PI / 2, 0, _angleDirection);

                }
                // Sort of random motion else, by changing randomly orientation or target
                if (distanceBeforetarget < 0.005f && myRandomGenerator.NextDouble() < percentChangeOrientation)
                {
                    // Each component is drawn in [-1, 1) and the pair is then scaled to unit
                    // length.
                    float x1 = (float)myRandomGenerator.NextDouble() * 2.0f - 1.0f;
                    float y1 = (float)myRandomGenerator.NextDouble() * 2.0f - 1.0f;
                    _wantedOrientation = new Vector3(x1, y1, 0);
                    _wantedOrientation.Normalize();
                }
              

                // Swith based on collision :
                /// collide with the wall, random orientation 
                PhysicObject2D collidedWith = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                // A blocked move leaves the position unchanged for this frame.
                if (collidedWith == null)
                {
                    // sucks to say, but it's just not colliding that your position is updated....
                    myself.SetPosition(_nextPositionBeforeCollision);
                }
                else
                { 
                        // else orientation goes style moving randomly
                        _wantedOrientation = myself.Game.myWorld.myLevel.Center + new Vector3(10 * ((float)myRandomGenerator.NextDouble() * 2.0f - 1.0f), 10 * ((float)myRandomGenerator.NextDouble() * 2.0f - 1.0f), 0) - myself.GetCenter();
                        _wantedOrientation.Normalize();

                        // The new heading points from the peepe's center toward the level center,
                        // offset by up to 10 units on each axis. JustHitWall then turns toward it,
                        // with its timer starting from zero.
                        CurrentState = PeepeState.JustHitWall;
                        timeLastStateChange = TimeSpan.Zero;
                }

                ///  collide a contestant (i.e any player), goes to Attacking
                foreach (Contestant currentPlayer in myself.Game.myWorld)
                {
                    // Only X and Y matter here; the cone test is done in the plane.
                    Vector2 playerPosition = new Vector2(currentPlayer.mySpaceShip.GetCenter().X, currentPlayer.mySpaceShip.GetCenter().Y);
                    
                    // The cone apex comes from the concrete enemy type; any other type keeps the
                    // origin as apex.
                    Vector2 center = Vector2.Zero;
                    if (myself is PeepeTheVicious) {
                        center = ((PeepeTheVicious)myself).coneCenter;                    
                    }
                    else if (myself is MiniPeepe) {
                        center = ((MiniPeepe)myself).coneCenter;
                    }
                    Vector2 directionPeep = new Vector2(myself.Orientation.X,myself.Orientation.Y);
                    // see in direction of peep, less distance away than the bend
                    Vector2 directionPeepToPlayer = playerPosition - center;

                    directionPeep.Normalize();
                    directionPeepToPlayer.Normalize();


                    // Both vectors are unit length, so the acos of their dot product is the angle
                    // between them, from 0 to π.
                    float angleBetweenDirectionAndTarget = (float)Math.Acos(Vector2.Dot(directionPeep, directionPeepToPlayer));
                    // This runs even after a wall hit earlier in the same frame, so a contestant
                    // seen here overrides JustHitWall. Each matching contestant overwrites the
                    // target, so the last one in iteration order wins.
                    if (myself is PeepeTheVicious)
                    {
                        // Compares against half the view angle on either side of the heading. With
                        // a 1.0 rad view, a player within 0.5 rad triggers the charge. Only the
                        // angle is tested, not the distance.
                        if (angleBetweenDirectionAndTarget < ((PeepeTheVicious)myself).angleViewInRadian / 2)
                        {
                            CurrentState = PeepeState.ChargeOnPlayer;
                            positionToChargeTo = playerPosition;
                            _wantedOrientation = new Vector3(directionPeepToPlayer.X, directionPeepToPlayer.Y, 0);
                            _wantedOrientation.Normalize();
                        }
                    }
                    else if (myself is MiniPeepe)
                    {
                        if (angleBetweenDirectionAndTarget < ((MiniPeepe)myself).angleViewInRadian / 2)
                        {
                            CurrentState = PeepeState.ChargeOnPlayer;
                            positionToChargeTo = playerPosition;
                            _wantedOrientation = new Vector3(directionPeepToPlayer.X, directionPeepToPlayer.Y, 0);
                            _wantedOrientation.Normalize();
                        }
                    }


                }
            }
            // Also runs in the same frame the cone test fires, because this is a separate if.
            if (CurrentState == PeepeState.ChargeOnPlayer)
            {
                // update direction
                Vector3 distDirection = _wantedOrientation - myself.Orientation;
                float distanceBeforetarget = distDirection.Length();
                if (distanceBeforetarget > 0.005f)
                {
                    // Turns three times as fast as in Normal and does not move at all until
                    // aligned to within 0.005.
                    myself.Orientation = MathTool.Get().Lerp(myself.Orientation, _wantedOrientation, 3.0f * myself.AngularSpeed, 0.005f);
                    myself.Orientation.Normalize();

                    _angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
                    _angleDirection -= (float)(Math.PI / 2);
                    myself.SetRotation(-(float)Math.PI / 2, 0, _angleDirection);

                }
                else // charge to the player
                {
                    // The charge moves at three times the Normal speed along the settled heading.
                    _nextPositionBeforeCollision = myself.GetPosition() + 3.0f * myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation;

                    // check collision
                    PhysicObject2D collidedWith = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                    if (collidedWith == null)
                    {
                        // sucks to say, but it's just not colliding that your position is updated
                        myself.SetPosition(_nextPositionBeforeCollision);
                    }
                    else // Else orientation goes style moving randomly, state is normal 
                    {

                        _wantedOrientation = myself.Game.myWorld.myLevel.Center + new Vector3(10 * ((float)myRandomGenerator.NextDouble() * 2.0f - 1.0f), 10 * ((float)myRandomGenerator.NextDouble() * 2.0f - 1.0f), 0) - myself.GetCenter();
                        _wantedOrientation.Normalize();

                        CurrentState = PeepeState.JustHitWall;
                        timeLastStateChange = TimeSpan.Zero;
                    }

                    Vector2 center = Vector2.Zero;
                    if (myself is PeepeTheVicious)
                    {
                        center = ((PeepeTheVicious)myself).coneCenter;
                    }
                    else if (myself is MiniPeepe)
                    {
                        center = ((MiniPeepe)myself).coneCenter;
                    }
                    Vector2 distPlayerPeepe = positionToChargeTo - center;
                    float distanceToChargeTarget = distPlayerPeepe.Length();
                    // The charge ends once the cone apex is within 0.1 units of the stored target.
                    // Because this runs after the wall check, it can still reset a fresh
                    // JustHitWall back to Normal in the same frame.
                    if (distanceToChargeTarget < 0.1f)
                    {
                        CurrentState = PeepeState.Normal;
                    }
                    
                }
            }
            // Also entered in the same frame as the wall hit that set the state, since this is a
            // separate if.
            if (CurrentState == PeepeState.JustHitWall)
            {
                Vector3 distDirection = _wantedOrientation - myself.Orientation;
                float distanceBeforetarget = distDirection.Length();
                // Uses a looser tolerance than the other states: turning stops within 0.1, after
                // which the peepe moves at normal speed. A blocked move here just skips the step
                // and keeps the current heading.
                if (distanceBeforetarget > 0.1f)
                {
                    myself.Orientation = MathTool.Get().Lerp(myself.Orientation, _wantedOrientation, myself.AngularSpeed, 0.05f);
                    myself.Orientation.Normalize();
                    _angleDirection = (float)Math.Atan2(myself.Orientation.Y, myself.Orientation.X);
                    _angleDirection -= (float)(Math.PI / 2);
                    myself.SetRotation(-(float)Math.PI / 2, 0, _angleDirection);
                }
                else
                {
                    _nextPositionBeforeCollision = myself.GetPosition() + myself.Speed * (float)elapsedTime.ElapsedGameTime.TotalMilliseconds * myself.Orientation;

                    // check collision
                    PhysicObject2D collidedWith = myself.Game.myWorld.Collide(myself, _nextPositionBeforeCollision);
                    if (collidedWith == null)
                    {
                        // sucks to say, but it's just not colliding that your position is updated
                        myself.SetPosition(_nextPositionBeforeCollision);
                    }
                }

                // Time accumulates both while turning and while moving.
                timeLastStateChange = timeLastStateChange.Add(elapsedTime.ElapsedGameTime);

                // CompareTo above zero means strictly more than timeStateHitWall has elapsed.
                if (timeLastStateChange.CompareTo(timeStateHitWall) > 0)
                {

                    CurrentState = PeepeState.Normal;

                }
            }

            // Returns true on every call.
            return true;
        }

        /// <summary> Dispose the AI </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
