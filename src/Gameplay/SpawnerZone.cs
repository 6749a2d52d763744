/*
 * Places game objects inside a rectangular zone of a level on a fixed timer, one rule per zone
 * chosen by its SpawnType. The level's update drives Update with the frame's GameTime; Update
 * builds elapsed time and, once more than TimeBetweenSpawns has passed, resets the clock and runs
 * the single branch for the zone's type. Most branches first compare a population count against
 * maxSpawn and skip the spawn when the cap is reached. Positions come from the helper methods
 * below, which pick random points in the zone, near a contestant's ship, on circles around the
 * origin or around the camera. Several helpers share scratch fields and the one Random instance,
 * so they are meant to be called from the game's update thread only.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Ennemies;
using Peldaro.Environment;
using Peldaro.Procedural_Graphics;
using Peldaro.Levels;


namespace Peldaro.Gameplay
{
    /// <summary>
    /// Each instance owns its own timer, cap and Random; two zones of the same type spawn
    /// independently but may share the same global population counts.
    /// </summary>
    public class SpawnerZone : IDisposable
    {
        /// <summary>
        /// Every value has exactly one branch in Update; ShadowBonusChallengeEye and
        /// ShadowBonusAnywhere place bonuses the same way, anywhere in the zone.
        /// </summary>
        public enum SpawnType {SpawnPeepe, SpawnShelter, SpawnExplosionLevel4,
                                SpawnExplosionSmallRandom, SpawnExplosionMediumRandom,
                                SpawnExplosionMediumAroundCenter, SpawnExplosionOnShip,
                                SpawnPeepeLevel3, ShadowBonus, ShadowBonusAroundShip,
                                ShadowBonusAroundCenterFixed, ShadowBonusAroundCenter, 
                                ShadowBonusAnywhere, SpawnShelterLevel6, SpawnShelterAtCenter,
                                SpawnWanderers, SpawnWanderersAtEdge, SpawnWandererAtEdge, SpawnWanderingEyes,
                                CloudMediumHorizontalPatrol, CloudMediumVerticalPatrol, CloudBigHorizontalPatrol, 
                                CloudBigVerticalPatrol, RynthColorExplosion, ShadowBonusChallengeEye, ShadowBonusChallengeShadowers
                                };
        /// <summary>
        /// Read on every tick, so changing it after construction switches the branch, but offsetZ
        /// and the immediate first spawn are decided only from the value seen at construction and
        /// on the first Update.
        /// </summary>
        public SpawnerZone.SpawnType spawnType;
        
        /// <summary>
        /// Receives peepes, shelters and bonuses; also supplies the counts and Level.Center used by
        /// the caps and the centre spawn.
        /// </summary>
        public LevelBase Level;
        Peldaro Game;

        /// <summary>
        /// Corner of the zone with the smallest X and Y; the zone spans Position.X to Position.X +
        /// Size.X and Position.Y to Position.Y + Size.Y, and Z is not used for placement.
        /// </summary>
        private Vector3 Position;
        private Vector2 Size;

        /// <summary>
        /// Passed unchanged to each PeepeTheVicious the zone creates; no other branch reads it.
        /// </summary>
        public float DifficultyLevel;

        /// <summary>
        /// Default of 500 ms; because the clock restarts at zero rather than keeping the overshoot,
        /// the real interval rounds up to whole frames, e.g. 16 ms frames give 31 × 16 = 496 (not
        /// enough) and 32 × 16 = 512, so a spawn every 32 frames.
        /// </summary>
        public TimeSpan TimeBetweenSpawns = new TimeSpan(0, 0, 0, 0, 500);
        TimeSpan TimeSinceLastSpawn = TimeSpan.Zero;

        /// <summary>
        /// Upper bound compared with a count before each spawn; the comparison is strict, so with
        /// 10 the tenth object can still be added when nine exist.
        /// </summary>
        public int maxSpawn = 10;

        private System.Random randomNumber;

        /// <summary>
        /// When false, Update returns before the clock advances, so time spent inactive does not
        /// count toward the next spawn.
        /// </summary>
        public bool IsActive = true;

        /// <summary>
        /// Nonzero only for SpawnExplosionLevel4, and read only by the top-edge spawn of
        /// SpawnWanderersAtEdge, which builds its own Vector3 with this Z.
        /// </summary>
        private float offsetZ = 0;

        private int i;

        /// <summary>
        /// Set only by the SpawnShelterLevel6 path, so every other type re-checks the cheap
        /// condition each tick without effect.
        /// </summary>
        private bool bIsInit;

        #region Circular spawn
        /// <summary>
        /// Public and not set by the constructor; callers must assign it before the around-centre
        /// types run, otherwise it stays 0 and every point lands on the origin.
        /// </summary>
        public float distFromCenter;
        #endregion

        /// <summary>
        /// Scratch values reused by getRandomPositionAwayFromShip and getRandomPositionNearShip
        /// between calls; getRandomSpawnPosition declares locals with the same names that hide
        /// them.
        /// </summary>
        private float randX;
        private float randY;
        private float x;
        private float y;
        private Vector3 shipPos;
        private Vector3 spawnPos;

        /// <summary>
        /// Only stores its arguments; nothing is spawned until Update is called, and the first
        /// spawn normally waits a full TimeBetweenSpawns.
        /// </summary>
        public SpawnerZone(Peldaro in_game, LevelBase in_level, Vector3 in_position, Vector2 in_size, SpawnerZone.SpawnType in_spawnType, float in_DiffLevel)
        {
            Level = in_level;
            Game = in_game;
            Position = in_position;
            Size = in_size;
            randomNumber = new System.Random();
            spawnType = in_spawnType;
            DifficultyLevel = in_DiffLevel;

            if (spawnType == SpawnType.SpawnExplosionLevel4)
            {
                offsetZ = 1;
            }

            bIsInit = false;
        }

        /// <summary>
        /// Follows the standard dispose pattern: the finalizer reaches Dispose(false) so subclasses
        /// can tell managed cleanup from finalization.
        /// </summary>
        ~SpawnerZone()
        {
            Dispose(false);
        }

        /// <summary>
        /// Virtual so a subclass could replace the pattern; calling Dispose(true) and then
        /// SuppressFinalize keeps the finalizer from running a second time.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Extension point for subclasses; the zone itself holds no disposable resources here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Order matters: the active check comes first, then the one-time setup, then the elapsed
        /// time is added and compared with a strict greater-than, so a frame with zero elapsed time
        /// right at the threshold does not spawn.
        /// </summary>
        public void Update(GameTime in_timeElapsed)
        {
            if (!isActive())
                return;

            //initialize some timers etc

            if (!bIsInit)
            {
                // Preloading the clock with TimeBetweenSpawns makes the first frame that has any
                // elapsed time exceed the threshold, so this type spawns a shelter at once instead
                // of after one interval.
                if (spawnType == SpawnType.SpawnShelterLevel6)
                {
                    TimeSinceLastSpawn = TimeBetweenSpawns;
                    bIsInit = true;
                }
            }

            //Since last generation
            TimeSinceLastSpawn += in_timeElapsed.ElapsedGameTime;

            //if enough time has passed
            if (TimeSinceLastSpawn.CompareTo(TimeBetweenSpawns) > 0)
            {
                //reset the clock and generate something
                TimeSinceLastSpawn = TimeSpan.Zero;

                // Branches are mutually exclusive; at most one spawn rule runs per expired
                // interval, and SpawnWanderersAtEdge is the only one that creates many objects in
                // one pass.
                if (spawnType == SpawnType.SpawnPeepe)
                {
                    // The cap reads the level's peepe count, so peepes from other zones in the
                    // same level also count against this zone.
                    if (Level.GetPeepeCount() < maxSpawn)
                    {
                        // Same constructor as the level 3 variant below, which passes 0.002f, 4f
                        // and 8f instead of 0.0015f, 2f and 4f.
                        Level.AddNewPeepe(new PeepeTheVicious(Game, getRandomSpawnPosition(), 0.0015f, 2f, 4f, DifficultyLevel));
                    }
                }

                else if (spawnType == SpawnType.SpawnShelter)
                {
                    if (Level.GetShelterCount() < maxSpawn)
                    {
                        Level.AddNewShelter(new Shelter(Game, getRandomSpawnPosition(), new Vector2(4, 4), Color.Black, this, false));
                    }
                }

                else if (spawnType == SpawnType.SpawnShelterAtCenter)
                {
                    if (Level.GetShelterCount() < maxSpawn)
                    {
                        // Level.Center is used directly, so every shelter from this type shares
                        // one position.
                        Level.AddNewShelter(new Shelter(Game, Level.Center, new Vector2(4, 4), Color.Black, this, false));
                    }
                }

                else if (spawnType == SpawnType.SpawnPeepeLevel3)
                {
                    if (Level.GetPeepeCount() < maxSpawn)
                    {
                        Level.AddNewPeepe(new PeepeTheVicious(Game, getRandomSpawnPosition(), 0.002f, 4f, 8f, DifficultyLevel));
                    }
                }

                else if (spawnType == SpawnType.SpawnExplosionLevel4)
                {
                    // Shockwave.Count takes only a size, not this zone, so the cap is against the
                    // total that the method reports for Normal shockwaves.
                    if (Shockwave.Count(Shockwave.ExplosionSize.Normal) < maxSpawn)
                    {
                        // About one call in six puts the blast exactly on a ship's centre;
                        // otherwise it lands within 5 units of that ship, clipped to the zone.
                        Vector3 center = getRandomSpawnPosition(6, 5);

                        // The camera-relative point is passed as a second position to
                        // CreateShockwave; each explosion branch draws it on a circle of radius 2
                        // around the camera.
                        Vector3 relCenter = getRandomSpawnPositionNearCamera(2);
                        Shockwave.CreateShockwave(center, Color.Black, in_timeElapsed, Shockwave.ExplosionSize.Normal, TimeSpan.FromMilliseconds(750), relCenter, false, 24.0f);

                    }
                }

                else if (spawnType == SpawnType.SpawnExplosionSmallRandom)
                {
                    if (Shockwave.Count(Shockwave.ExplosionSize.Normal) < maxSpawn)
                    {
                        Vector3 center = getRandomSpawnPosition();
                        Vector3 relCenter = getRandomSpawnPositionNearCamera(2);
                        Shockwave.CreateShockwave(center, Color.Black, in_timeElapsed, Shockwave.ExplosionSize.Normal, TimeSpan.FromMilliseconds(750), relCenter, false, 18.0f);

                    }
                }

                else if (spawnType == SpawnType.SpawnExplosionMediumRandom)
                {
                    if (Shockwave.Count(Shockwave.ExplosionSize.NormalPlus) < maxSpawn)
                    {
                        Vector3 center = getRandomSpawnPosition();
                        Vector3 relCenter = getRandomSpawnPositionNearCamera(2);
                        Shockwave.CreateShockwave(center, Color.Black, in_timeElapsed, Shockwave.ExplosionSize.NormalPlus, TimeSpan.FromMilliseconds(3000), relCenter, false, 16.0f);

                    }
                }

                else if (spawnType == SpawnType.SpawnExplosionMediumAroundCenter)
                {
                    if (Shockwave.Count(Shockwave.ExplosionSize.NormalPlus) < maxSpawn)
                    {
                        Vector3 center = getRandomPositionInCircleAroundCenter(distFromCenter);
                        Vector3 relCenter = getRandomSpawnPositionNearCamera(2);
                        Shockwave.CreateShockwave(center, Color.Black, in_timeElapsed, Shockwave.ExplosionSize.NormalPlus, TimeSpan.FromMilliseconds(3000), relCenter, false, 16.0f);

                    }
                }

                else if (spawnType == SpawnType.SpawnExplosionOnShip)
                {
                    // Keeps a 600 ms shockwave within 1.5 units of a contestant's ship, clipped to
                    // the zone.
                    if (Shockwave.Count(Shockwave.ExplosionSize.Normal) < maxSpawn)
                    {
                        Vector3 center = getRandomPositionNearShip(1.5f);
                        Vector3 relCenter = getRandomSpawnPositionNearCamera(2);
                        Shockwave.CreateShockwave(center, Color.Black, in_timeElapsed, Shockwave.ExplosionSize.Normal, TimeSpan.FromMilliseconds(600), relCenter, false, 190.0f);
                    }
                }

                else if (spawnType == SpawnType.ShadowBonus)
                {
                    // Caps on the level's whole bonus list, so bonuses from any source count
                    // toward this limit.
                    if (Level.allBonus.Count < maxSpawn)
                    {
                        Level.allBonus.Add(new ShadowBonus(Game, getRandomPositionNearShip(10), 1.0f));
                    }
                }

                else if (spawnType == SpawnType.ShadowBonusChallengeEye)
                {
                    if (Level.allBonus.Count < maxSpawn)
                    {
                        Level.allBonus.Add(new ShadowBonus(Game, getRandomSpawnPosition(), 1.0f));
                    }
                }

                else if (spawnType == SpawnType.ShadowBonusChallengeShadowers)
                {
                    if (Level.allBonus.Count < maxSpawn)
                    {
                        Level.allBonus.Add(new ShadowBonus(Game, getRandomPositionNearShip(12.5f), 1.0f));
                    }
                }

                else if (spawnType == SpawnType.ShadowBonusAroundShip)
                {
                    if (Level.allBonus.Count < maxSpawn)
                    {
                        Level.allBonus.Add(new ShadowBonus(Game, getRandomPositionNearShip(4), 1.0f));
                    }
                }

                else if (spawnType == SpawnType.ShadowBonusAroundCenterFixed)
                {
                    if (Level.allBonus.Count < maxSpawn)
                    {
                        // Fixed variant: the bonus always sits exactly distFromCenter from the
                        // origin, unlike the next branch, which allows any distance up to it.
                        Level.allBonus.Add(new ShadowBonus(Game, getRandomPositionInCircleAroundCenter(distFromCenter), 1.0f));
                    }
                }

                else if (spawnType == SpawnType.ShadowBonusAroundCenter)
                {
                    if (Level.allBonus.Count < maxSpawn)
                    {
                        Level.allBonus.Add(new ShadowBonus(Game, getRandomPositionAroundCenter(distFromCenter), 1.0f));
                    }
                }

                else if (spawnType == SpawnType.ShadowBonusAnywhere)
                {
                    if (Level.allBonus.Count < maxSpawn)
                    {
                        Level.allBonus.Add(new ShadowBonus(Game, getRandomSpawnPosition(), 1.0f));
                    }
                }

                else if (spawnType == SpawnType.SpawnShelterLevel6)
                {
                    if (Level.GetShelterCount() < maxSpawn)
                    {
                        // Uses the near-ship box of radius 10 instead of the whole zone, and
                        // together with the preloaded clock gives an immediate first shelter.
                        Level.AddNewShelter(new Shelter(Game, getRandomPositionNearShip(10), new Vector2(4, 4), Color.Black, this, false));
                    }
                }

                else if (spawnType == SpawnType.SpawnWanderers)
                {
                    if (Wanderer.Count() < maxSpawn)
                    {
                        // Up to five retries looking for a point more than 5 units from a
                        // contestant's ship; if all fail the last point is used anyway.
                        Wanderer.CreateNewWandererAt(getRandomPositionAwayFromShip(5, 5));
                    }
                }

                else if (spawnType == SpawnType.SpawnWandererAtEdge)
                {
                    // Unlike the other branches, this one may spawn nothing even under the cap: if
                    // the chosen edge point is within 4 units of the main contestant's ship, the
                    // tick is skipped and the clock is already reset.
                    if (Wanderer.Count() < maxSpawn)
                    {
                        //get a random position at the edge, but not too close to the ship
                        float y_topLeft = Position.Y;
                        float x_topLeft = Position.X;
                        float y_bottomRight = Position.Y + Size.Y;
                        float x_bottomRight = Position.X + Size.X;

                        Vector3 spawnPos = Vector3.Zero;
                        float distToShip = 0f;
                        float minDistFromShip = 4f;

                        // Next(0, 4) yields 0 to 3, one per side: 0 the X minimum side, 1 the X
                        // maximum side, 2 the Y maximum side, 3 the Y minimum side.
                        int edge = randomNumber.Next(0, 4);

                        if (edge == 0)
                        {
                            // Next(0, 11) yields 0 to 10, giving 11 evenly spaced points including
                            // both corners; for a side of length 20 the step is 2, so Y is
                            // Position.Y plus 0, 2, ... 20.
                            spawnPos.Y = y_topLeft + ((y_bottomRight - y_topLeft)/10)*randomNumber.Next(0, 11);
                            spawnPos.X = x_topLeft;
                        }
                        else if (edge == 1)
                        {
                            spawnPos.Y = y_topLeft + ((y_bottomRight - y_topLeft)/10)*randomNumber.Next(0, 11);
                            spawnPos.X = x_bottomRight;
                        }
                        else if (edge == 2)
                        {
                            spawnPos.X = x_topLeft + ((x_bottomRight - x_topLeft)/10)*randomNumber.Next(0, 11);
                            spawnPos.Y = y_bottomRight;
                        }
                        else if (edge == 3)
                        {
                            spawnPos.X = x_topLeft + ((x_bottomRight - x_topLeft)/10)*randomNumber.Next(0, 11);
                            spawnPos.Y = y_topLeft;
                        }

                        // The distance check and the gaze target use the main contestant, while
                        // the other helpers pick a random contestant.
                        Vector3 toShip = Game.myWorld.GetMainContestant().mySpaceShip.GetCenter() - spawnPos;
                        distToShip = toShip.Length();

                        if (distToShip > minDistFromShip)
                            Wanderer.CreateNewWandererLookShipAndDie(spawnPos, Game.myWorld.GetMainContestant().mySpaceShip.GetCenter());
                    }
                }

                else if (spawnType == SpawnType.SpawnWanderersAtEdge)
                {
                    // No maxSpawn check applies here; each expired interval lays a full ring of
                    // wanderers along all four sides, skipping only points within 4 units of the
                    // main ship.
                    float distToShip = 0f;

                    float y_topLeft = Position.Y;
                    float x_topLeft = Position.X;
                    float y_bottomRight = Position.Y + Size.Y;
                    float x_bottomRight = Position.X + Size.X;

                    Vector3 spawnPos = Vector3.Zero;

                    float minDistFromShip = 4f;
                    
                    //top and bot
                    for (float i = y_topLeft; i < y_bottomRight; i += (y_bottomRight - y_topLeft)/10)
                    {
                        // The first loop walks Y in tenths of the height from Position.Y and stops
                        // before the far side, placing one candidate on each X side per step.
                        spawnPos.X = x_topLeft;
                        spawnPos.Y = i;

                        Vector3 toShip = Game.myWorld.GetMainContestant().mySpaceShip.GetCenter() - spawnPos;
                        distToShip = toShip.Length();

                        if (distToShip > minDistFromShip)
                            Wanderer.CreateNewWandererAtTowardCenter(spawnPos);

                        spawnPos.X = x_bottomRight;
                        spawnPos.Y = i;

                        distToShip = (Game.myWorld.GetMainContestant().mySpaceShip.GetCenter() - spawnPos).Length();

                        if (distToShip > minDistFromShip)
                            Wanderer.CreateNewWandererAtTowardCenter(spawnPos);
                    }

                    // The second loop does the same along X for the two Y sides, so the corner at
                    // the X and Y minimum can receive two wanderers.
                    for (float i = x_topLeft; i < x_bottomRight; i += (x_bottomRight - x_topLeft) / 10)
                    {
                        spawnPos.Y = y_bottomRight;
                        spawnPos.X = i;

                        Vector3 toShip = Game.myWorld.GetMainContestant().mySpaceShip.GetCenter() - spawnPos;
                        distToShip = toShip.Length();

                        if (distToShip > minDistFromShip)
                            Wanderer.CreateNewWandererAtTowardCenter(spawnPos);

                        spawnPos.X = i;
                        spawnPos.Y = y_topLeft;
                        distToShip = (Game.myWorld.GetMainContestant().mySpaceShip.GetCenter() - spawnPos).Length();

                        // This spawn builds a new vector with offsetZ as Z, while the other three
                        // sides pass spawnPos with Z 0.
                        if (distToShip > minDistFromShip)
                            Wanderer.CreateNewWandererAtTowardCenter(new Vector3(i, y_topLeft, offsetZ));
                    }
                }

                else if (spawnType == SpawnType.SpawnWanderingEyes)
                {
                    if (WandereringEye.Count() < maxSpawn)
                    {
                        // Wandering eyes require 7.5 units of clearance from a ship, with up to
                        // five retries.
                        WandereringEye.CreateNewWandererAt(getRandomPositionAwayFromShip(7.5f, 5));
                    }
                }

                else if (spawnType == SpawnType.CloudMediumHorizontalPatrol)
                {
                    // Each cloud branch caps on its own patrol direction and size, and passes this
                    // zone to the creator, which reads the zone itself for placement.
                    if (GlowingCloud.Count(GlowingCloud.PatrolType.patrolHorizontal, GlowingCloud.SizeCloud.sizeMedium) < maxSpawn)
                    {
                        GlowingCloud.CreateNewHorizontalMediumCloud(this);
                    }
                }

                else if (spawnType == SpawnType.CloudMediumVerticalPatrol)
                {
                    if (GlowingCloud.Count(GlowingCloud.PatrolType.patrolVertical, GlowingCloud.SizeCloud.sizeMedium) < maxSpawn)
                    {
                        GlowingCloud.CreateNewVerticalMediumCloud(this);
                    }
                }

                else if (spawnType == SpawnType.CloudBigHorizontalPatrol)
                {
                    if (GlowingCloud.Count(GlowingCloud.PatrolType.patrolHorizontal, GlowingCloud.SizeCloud.sizeBig) < maxSpawn)
                    {
                        GlowingCloud.CreateNewHorizontalBigCloud(this);
                    }
                }

                else if (spawnType == SpawnType.CloudBigVerticalPatrol)
                {
                    if (GlowingCloud.Count(GlowingCloud.PatrolType.patrolVertical, GlowingCloud.SizeCloud.sizeBig) < maxSpawn)
                    {
                        GlowingCloud.CreateNewVerticalBigCloud(this);
                    }
                }

                else if (spawnType == SpawnType.RynthColorExplosion)
                {
                    if (Rynth.RynthExplosion.Count() < maxSpawn)
                    {
                        // Larger clearance than the other away-from-ship spawns: 15 units, with up
                        // to ten retries.
                        Rynth.RynthExplosion.CreateNewRynthExplosionAt(getRandomPositionAwayFromShip(15f, 10));
                    }
                }
                
            }
                
           
        }

        /// <summary>
        /// Uniform point in the zone with Z 0, used by most spawn types that are not tied to a
        /// ship.
        /// </summary>
        public Vector3 getRandomSpawnPosition()
        {
            //pick up a random place within the bounds of the box
            float randX = (float)randomNumber.NextDouble();
            float randY = (float)randomNumber.NextDouble();

            // Linear interpolation, equivalent to Position.X + randX × Size.X; e.g. X 10, Size 20,
            // randX 0.25 gives 15.
            float x = Position.X * (1.0f - randX) + randX * (Position.X + Size.X);
            float y = Position.Y * (1.0f - randY) + randY * (Position.Y + Size.Y);

            return new Vector3(x, y, 0.0f);
        }

        /// <summary>
        /// Recursive retry: each miss calls again with nbtries − 1, so nbtries 5 allows up to six
        /// candidates, and the last one is returned even if still too close.
        /// </summary>
        public Vector3 getRandomPositionAwayFromShip(float minDist, int nbtries)
        {
            //pick up a random place within the bounds of the box
            randX = (float)randomNumber.NextDouble();
            randY = (float)randomNumber.NextDouble();

            x = Position.X * (1.0f - randX) + randX * (Position.X + Size.X);
            y = Position.Y * (1.0f - randY) + randY * (Position.Y + Size.Y);

            // A new random contestant is chosen on each attempt, so retries may measure against a
            // different ship.
            shipPos = Game.myWorld.GetRandomContestant().mySpaceShip.GetCenter();
            spawnPos = new Vector3(x, y, 0f);

            if ((shipPos - spawnPos).Length() > minDist)
                return spawnPos;
            else
            {
                if (nbtries > 0)
                    return getRandomPositionAwayFromShip(minDist, nbtries - 1);
            }

            return spawnPos;
        }

        /// <summary>
        /// Builds a box extending up to distToShip on each side of a ship, shortened on any side
        /// where the zone edge is nearer, then picks a uniform point in it.
        /// </summary>
        public Vector3 getRandomPositionNearShip(float distToShip)
        {

            //pick up a random place within the bounds of the box 
            //around the spaceship
            randX = (float)randomNumber.NextDouble();
            randY = (float)randomNumber.NextDouble();

            shipPos = Game.myWorld.GetRandomContestant().mySpaceShip.GetCenter();

            // Absolute distances to the zone's X minimum and X maximum lines; with the ship inside
            // the zone, these bound how far the box may reach each way.
            float distToPosXLeftEdge = Math.Abs(shipPos.X - Position.X);
            float distToPosXRightEdge = Math.Abs(shipPos.X - Position.X - Size.X);

            // Y maximum distance is stored in distToPosYTopEdge and Y minimum in
            // distToPosYBottomEdge; the box below uses them the same way as the X pair.
            float distToPosYTopEdge = Math.Abs(shipPos.Y - Position.Y - Size.Y);
            float distToPosYBottomEdge = Math.Abs(shipPos.Y - Position.Y);

            // Example: zone X from 10 to 30, ship at X 12, distToShip 10: left = min(10, 2) = 2
            // and right = min(10, 18) = 10, so X is drawn from 10 to 22.
            float distX_Left = Math.Min(distToShip, distToPosXLeftEdge);
            float distY_Bottom = Math.Min(distToShip, distToPosYBottomEdge);

            float distX_Right = Math.Min(distToShip, distToPosXRightEdge);
            float distY_Top = Math.Min(distToShip, distToPosYTopEdge);

            // Corner of the clipped box with the smallest X and Y; the next two lines interpolate
            // across its full width and height.
            Vector2 minShipZoneCorner = new Vector2(shipPos.X - distX_Left, shipPos.Y - distY_Bottom);
            
            x = minShipZoneCorner.X * (1.0f - randX) + randX * (minShipZoneCorner.X + distX_Right + distX_Left);
            y = minShipZoneCorner.Y * (1.0f - randY) + randY * (minShipZoneCorner.Y + distY_Bottom + distY_Top);

            return new Vector3(x, y, 0.0f);
        }

        /// <summary>
        /// Point within distFromCenterMax of the world origin (0, 0), not of Level.Center; drawing
        /// the radius uniformly makes points bunch near the origin rather than spreading evenly
        /// over the disc.
        /// </summary>
        public Vector3 getRandomPositionAroundCenter(float distFromCenterMax)
        {
            double angle = randomNumber.NextDouble()*Math.PI * 2;
            float distFromCenter = (float)randomNumber.NextDouble()*distFromCenterMax; // use this if you do not respect a fixed distance from the center

            float x = distFromCenter * (float)Math.Cos(angle);
            float y = distFromCenter * (float)Math.Sin(angle);

            return new Vector3(x, y, 0);
            
        }

        /// <summary>
        /// Same angle draw but the radius is always distFromCenter, so every point lies on one
        /// circle around the origin.
        /// </summary>
        public Vector3 getRandomPositionInCircleAroundCenter(float distFromCenter)
        {
            double angle = randomNumber.NextDouble()*Math.PI * 2;

            float x = distFromCenter * (float)Math.Cos(angle);
            float y = distFromCenter * (float)Math.Sin(angle);

            return new Vector3(x, y, 0);

        }

        /// <summary>
        /// rand ≤ 1 / chanceToBeOnShip selects the ship itself, so 6 gives about a one-in-six
        /// chance; values at or below 1 always return the ship centre.
        /// </summary>
        public Vector3 getRandomSpawnPosition(float chanceToBeOnShip, float distToShip)
        {
            float rand = (float)randomNumber.NextDouble();
            if (rand <= 1.0f / chanceToBeOnShip)
            {
                return Game.myWorld.GetRandomContestant().mySpaceShip.GetCenter();
            }

            else
            {
                return getRandomPositionNearShip(distToShip);
            }
        }

        /// <summary>
        /// Same roll as the overload above, but the fallback is a uniform point anywhere in the
        /// zone rather than near the ship.
        /// </summary>
        public Vector3 getRandomSpawnPosition(float chanceToBeOnShip)
        {
            float rand = (float)randomNumber.NextDouble();
            if (rand <= 1.0f / chanceToBeOnShip)
            {
                return Game.myWorld.GetRandomContestant().mySpaceShip.GetCenter();
            }

            else
            {
                return getRandomSpawnPosition();
            }
        }

        /// <summary>
        /// Position on a circle of radius distToCamera around the camera in X and Y, placed 2 units
        /// further along Z than the camera.
        /// </summary>
        public Vector3 getRandomSpawnPositionNearCamera(float distToCamera)
        {
            double angle = randomNumber.NextDouble() * Math.PI * 2;
            Vector3 camPos = Camera.Get().Position;
            Vector3 newPos = new Vector3((float)Math.Cos(angle) * distToCamera, (float)Math.Sin(angle) * distToCamera, 2);

            return camPos + newPos;
        }

        /// <summary>
        /// Single read of IsActive used as the gate at the top of Update.
        /// </summary>
        private bool isActive()
        {
            return IsActive;
        }
    }
}
