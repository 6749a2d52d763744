/*
 * Manages a fixed pool of hazard clouds that is allocated once and reused, with IsInWorld marking
 * which slots are live. The static Create methods claim the first free slot, reset it through
 * SetInWorld, then set its size class, life and patrol line. Each frame, UpdateAllClouds runs
 * Update on live clouds. Update shrinks a cloud as it loses life, expires it on a timer, pulses
 * its size, damages overlapping ships and moves it along its patrol. Bullets, via OnCollision, and
 * shockwaves lower its life, and OnDeath frees the slot and tells the level; LoadContent must run
 * before InitializeAllGlowingCloud, because each constructor hands the loaded texture to its
 * QuadEffect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Tools;
using Peldaro.Gameplay;
using Peldaro.Procedural_Graphics;


namespace Peldaro.Gameplay
{
    public class GlowingCloud : GameplayObject2D
    {
        #region Static
        /// <summary>
        /// Edge lengths in world units; the factories use them as square sizes, for example
        /// SizeCloudMedium * Vector2.One gives 7.5 by 7.5.
        /// </summary>
        private const float SizeCloudMedium = 7.5f;
        private const float SizeCloudBig = 25f;
        /// <summary>
        /// Fraction of MaxLife lost per real-time second by medium and big clouds; at 0.06 a full
        /// cloud with no other damage reaches zero after about 16.7 seconds.
        /// </summary>
        public const float baseLifeLostEverySecondPercent = 0.06f;
        public const float baseCloudMaxLife = 60f;
        private static Texture2D textureGlowingCloud;
        private static Texture2D textureGlowingCloudBlack;
        #endregion

        #region Variables
        /// <summary>
        /// Visual quad, queued in Draw; Update keeps it sizeOffset times larger than the physics
        /// box and centred on the same point.
        /// </summary>
        private QuadEffect myDisplay;
        /// <summary>
        /// Scaled by elapsed real seconds in Update, so a 1/60 s frame of overlap deals about 4.75
        /// damage.
        /// </summary>
        public float DamagePerSecToShip = 285;
        public float DamagePerTickToShadows = 0.005f;

        /// <summary>
        /// Size at spawn, which the life-based shrink in Update and OnCollision scales from.
        /// </summary>
        private Vector2 baseSizeFixed;
        /// <summary>
        /// Current size that the pulse multiplies each frame; it eases toward wantedSize rather
        /// than jumping.
        /// </summary>
        private Vector2 baseSize;
        /// <summary>
        /// Centre point of the cloud; the pulse centres both boxes on it, and the patrol moves it.
        /// </summary>
        private Vector3 basePosition;
        /// <summary>
        /// Length of each half of the pulse cycle, so one full shrink-and-grow takes twice this.
        /// </summary>
        public TimeSpan timeToPulse;
        private TimeSpan timeSinceLastPulse;
        /// <summary>
        /// Size multiplier reached at the end of PulseDown; medium clouds use 0.7, so they pulse
        /// between 100% and 70% of baseSize.
        /// </summary>
        public float squishFactor;
        /// <summary>
        /// The visual quad is 25% larger than the collision size in each axis.
        /// </summary>
        private float sizeOffset = 1.25f;

        // variables used for shockwave
        private float distCloudToShockwave;

        // variables used for scoring
        public enum SizeCloud
        {
            sizeNormal,
            sizeMedium,
            sizeBig
        }
        /// <summary>
        /// Besides scoring, this decides whether life drains over time: only non-normal clouds lose
        /// life in Update.
        /// </summary>
        public SizeCloud sizeCloud;
        public enum PatrolType
        {
            patrolNone,
            patrolHorizontal,
            patrolVertical

        }
        /// <summary>
        /// Read by Count; SetInWorld resets it to patrolNone, so the factories set it after that
        /// call.
        /// </summary>
        public PatrolType patrolType;
        /// <summary>
        /// Set false only when a bullet takes Life from positive to zero or below; OnDeath plays
        /// the death sound only in that case.
        /// </summary>
        public bool CauseOfDeathNatural = true;

        // variables used for timed-clouds
        public bool IsDieDueToTime = true;
        /// <summary>
        /// Compared against timeSinceBirth in Update. SetInWorld does not reset IsDieDueToTime, so
        /// with its default of true a cloud leaves the world after 10 seconds unless some caller
        /// sets the flag to false.
        /// </summary>
        public TimeSpan timeLife = TimeSpan.FromSeconds(10);
        public TimeSpan timeSinceBirth = TimeSpan.Zero;
          
        // Patrolling behavior
        enum StatePatrol { patrolGoEnd, patrolGoStart }
        /// <summary>
        /// Which patrol endpoint the cloud is heading to; SetPatrol and SetInWorld both reset it to
        /// patrolGoEnd.
        /// </summary>
        StatePatrol myStatePatrol;

         // State used when alive
        enum StatePulse { PulseDown, PulseUp }  
        /// <summary>
        /// Which half of the pulse is running; each half lasts timeToPulse before it flips.
        /// </summary>
        StatePulse myStatePulse;

        // variables used for life state
        private Vector2 newSize = Vector2.Zero;
        /// <summary>
        /// Scratch values that Init and Update overwrite before each use; they carry nothing
        /// between frames.
        /// </summary>
        private Vector3 newPos = Vector3.Zero;

        /// <summary>
        /// Set only by SetPatrol and cleared by SetInWorld, so a patrol must be set after the cloud
        /// is placed in the world.
        /// </summary>
        private bool bIsPatrolling;
        private Vector3 patrolStart;
        private Vector3 patrolEnd;
        public float patrolSpeed;

        /// <summary>
        /// Set by Init; Update calls Init itself if this is still false.
        /// </summary>
        private bool IsInit = false;

        /// <summary>
        /// Marks a pool slot as live; every static loop skips clouds where this is false, and free
        /// slots are found by it.
        /// </summary>
        public bool IsInWorld = false;

        /// <summary>
        /// The pool; its size is fixed by InitializeAllGlowingCloud, and the Create methods return
        /// false once every slot is live.
        /// </summary>
        public static List<GlowingCloud> allGlowingClouds;

        /// <summary>
        /// Shared by all spawn and speed choices; created in InitializeAllGlowingCloud, so the
        /// Create methods depend on that call.
        /// </summary>
        private static Random myRandomGenerator;

        /// <summary>
        /// Reset to the base rate by both SetInWorld and Init.
        /// </summary>
        public float lifeLostEverySecondPercent;
        /// <summary>
        /// Target size that baseSize eases toward; it is recomputed from Life / MaxLife whenever
        /// life changes in Update or OnCollision.
        /// </summary>
        private Vector2 wantedSize;
        /// <summary>
        /// Cleared by SetInWorld and set only for clouds made by CreateNewCloudToDie; when true,
        /// bullets do no damage.
        /// </summary>
        public bool IsInvulnerableToBullets;
        #endregion


        #region Static functions
        /// <summary>
        /// Must run before any constructor, because the constructor passes textureGlowingCloudBlack
        /// to its QuadEffect.
        /// </summary>
        public static void LoadContent(Peldaro in_game)
        {
            textureGlowingCloudBlack = in_game.Content.Load<Texture2D>("Images/GlowingCloudBlack");
        }

        public static void UnloadContent()
        {
            textureGlowingCloudBlack.Dispose();
        }

        /// <summary>
        /// Replaces any previous pool with nbToInit fresh clouds of zero size at the origin; these
        /// stay idle until a Create method claims them.
        /// </summary>
        public static void InitializeAllGlowingCloud(Peldaro in_game, int nbToInit)
        {
            allGlowingClouds = new List<GlowingCloud>();
            myRandomGenerator = new Random();
            for (int i = 0; i < nbToInit; ++i)
            {
                allGlowingClouds.Add(new GlowingCloud(in_game, Vector3.Zero, Vector2.Zero, 0f));
            }
        }

        /// <summary>
        /// Only clears the flag, so OnDeath does not run and the level is not told about these
        /// clouds.
        /// </summary>
        public static void RemoveAllGlowingCloudsFromWorld()
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                cloud.IsInWorld = false;
            }
        }

        /// <summary>
        /// Claims the first free slot for a stationary normal-size cloud; with no spawn zone its
        /// MaxLife stays at 60. Returns false when the pool is full.
        /// </summary>
        public static bool CreateNewCloud(Vector3 position, Vector2 size, float in_SquishFactor)
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld == false)
                {
                    cloud.SetInWorld(position, size, in_SquishFactor, null);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same as CreateNewCloud, but the cloud ignores bullets and ends when timeLife runs out.
        /// Because it is normal size, its life never drains over time.
        /// </summary>
        public static bool CreateNewCloudToDie(Vector3 position, Vector2 size, float in_SquishFactor, float lifeLostPerSecPercent)
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld == false)
                {
                    cloud.SetInWorld(position, size, in_SquishFactor, null);
                    cloud.sizeCloud = SizeCloud.sizeNormal;
                    cloud.IsInvulnerableToBullets = true;
                    cloud.IsDieDueToTime = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// NextDouble is in [0, 1), so these give speeds in [2.5, 6), [3.5, 8), [6.5, 9) and [7.5,
        /// 10) for the low, medium, high and very high tiers.
        /// </summary>
        private static float GetLowPatrolSpeed()
        {
            return 2.5f + (float)myRandomGenerator.NextDouble() * 3.5f;
        }

        private static float GetMediumPatrolSpeed()
        {
            return 3.5f + (float)myRandomGenerator.NextDouble() * 4.5f;
        }

        private static float GetHighPatrolSpeed()
        {
            return 6.5f + (float)myRandomGenerator.NextDouble() * 2.5f;
        }

        private static float GetVeryHighPatrolSpeed()
        {
            return 7.5f + (float)myRandomGenerator.NextDouble() * 2.5f;
        }

        /// <summary>
        /// Thresholds are checked in rising order, so, for example, 0.55 fails the first test and
        /// returns a medium speed; anything 0.7 or above gets the very high tier.
        /// </summary>
        private static float GetPatrolSpeedFromDifficulty(float in_Difficulty)
        {
            if (in_Difficulty < 0.5f)
                return GetLowPatrolSpeed();
            if (in_Difficulty < 0.6f)
                return GetMediumPatrolSpeed();
            if (in_Difficulty < 0.7f)
                return GetHighPatrolSpeed();
            return GetVeryHighPatrolSpeed();
        }

        /// <summary>
        /// A coin flip picks the travel direction. Random.Next's upper bound is exclusive, so row
        /// is 0 to 6; start and end share that row, using grid columns 0 and 7 swapped by the flip.
        /// The spawn point is also the patrol start.
        /// </summary>
        public static bool CreateNewHorizontalMediumCloud(SpawnerZone spawnZone)
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld == false)
                {
                    int horizontal = myRandomGenerator.Next(0, 2);
                    if (horizontal == 0)
                    {
                        int row = myRandomGenerator.Next(0, 7);
                        cloud.SetInWorld(spawnZone.Level.GetPositionOnGrid(6, 6, 0, row), SizeCloudMedium * Vector2.One, 0.7f, spawnZone);
                        cloud.SetPatrol(spawnZone.Level.GetPositionOnGrid(6, 6, 0, row), spawnZone.Level.GetPositionOnGrid(6, 6, 7, row), GetPatrolSpeedFromDifficulty(spawnZone.DifficultyLevel));
                        cloud.patrolType = PatrolType.patrolHorizontal;
                        cloud.sizeCloud = SizeCloud.sizeMedium;
                        return true;
                    }
                    else
                    {
                        int row = myRandomGenerator.Next(0, 7);
                        cloud.SetInWorld(spawnZone.Level.GetPositionOnGrid(6, 6, 7, row), SizeCloudMedium * Vector2.One, 0.7f, spawnZone);
                        cloud.SetPatrol(spawnZone.Level.GetPositionOnGrid(6, 6, 7, row), spawnZone.Level.GetPositionOnGrid(6, 6, 0, row), GetPatrolSpeedFromDifficulty(spawnZone.DifficultyLevel));
                        cloud.patrolType = PatrolType.patrolHorizontal;
                        cloud.sizeCloud = SizeCloud.sizeMedium;
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Mirrors the horizontal version: x is 0 to 6, and the cloud travels between grid rows 0
        /// and 7 in the same column, with the flip choosing the direction.
        /// </summary>
        public static bool CreateNewVerticalMediumCloud(SpawnerZone spawnZone)
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld == false)
                {
                    int vertical = myRandomGenerator.Next(0, 2);
                    if (vertical == 0)
                    {
                        int x = myRandomGenerator.Next(0, 7);
                        cloud.SetInWorld(spawnZone.Level.GetPositionOnGrid(6, 6, x, 0), SizeCloudMedium * Vector2.One, 0.7f, spawnZone);
                        cloud.SetPatrol(spawnZone.Level.GetPositionOnGrid(6, 6, x, 0), spawnZone.Level.GetPositionOnGrid(6, 6, x, 7), GetPatrolSpeedFromDifficulty(spawnZone.DifficultyLevel));
                        cloud.patrolType = PatrolType.patrolVertical;
                        cloud.sizeCloud = SizeCloud.sizeMedium;
                        return true;
                    }
                    else
                    {
                        int x = myRandomGenerator.Next(0, 7);
                        cloud.SetInWorld(spawnZone.Level.GetPositionOnGrid(6, 6, x, 7), SizeCloudMedium * Vector2.One, 0.7f, spawnZone);
                        cloud.SetPatrol(spawnZone.Level.GetPositionOnGrid(6, 6, x, 7), spawnZone.Level.GetPositionOnGrid(6, 6, x, 0), GetPatrolSpeedFromDifficulty(spawnZone.DifficultyLevel));
                        cloud.patrolType = PatrolType.patrolVertical;
                        cloud.sizeCloud = SizeCloud.sizeMedium;
                        return true;
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// Big clouds use a 3 by 3 grid with row 0 to 3 and squish 0.5. They start half a cell
        /// outside, at -0.5 or 4.5, and their patrol end is 4 or 0, so they never return to that
        /// outer start point exactly.
        /// </summary>
        public static bool CreateNewHorizontalBigCloud(SpawnerZone spawnZone)
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld == false)
                {
                    int horizontal = myRandomGenerator.Next(0, 2);
                    if (horizontal == 0)
                    {
                        int row = myRandomGenerator.Next(0, 4);
                        cloud.SetInWorld(spawnZone.Level.GetPositionOnGrid(3, 3, -0.5f, row), SizeCloudBig * Vector2.One, 0.5f, spawnZone);
                        cloud.SetPatrol(spawnZone.Level.GetPositionOnGrid(3, 3, -0.5f, row), spawnZone.Level.GetPositionOnGrid(3, 3, 4, row), GetPatrolSpeedFromDifficulty(spawnZone.DifficultyLevel));
                        cloud.patrolType = PatrolType.patrolHorizontal;
                        cloud.sizeCloud = SizeCloud.sizeBig;
                        return true;
                    }
                    else
                    {
                        int row = myRandomGenerator.Next(0, 4);
                        cloud.SetInWorld(spawnZone.Level.GetPositionOnGrid(3, 3, 4.5f, row), SizeCloudBig * Vector2.One, 0.5f, spawnZone);
                        cloud.SetPatrol(spawnZone.Level.GetPositionOnGrid(3, 3, 4.5f, row), spawnZone.Level.GetPositionOnGrid(3, 3, 0, row), GetPatrolSpeedFromDifficulty(spawnZone.DifficultyLevel));
                        cloud.patrolType = PatrolType.patrolHorizontal;
                        cloud.sizeCloud = SizeCloud.sizeBig;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Vertical big clouds use the same half-cell-outside start, at -0.5 or 4.5, on column x
        /// from 0 to 3.
        /// </summary>
        public static bool CreateNewVerticalBigCloud(SpawnerZone spawnZone)
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld == false)
                {
                    int vertical = myRandomGenerator.Next(0, 2);
                    if (vertical == 0)
                    {
                        int x = myRandomGenerator.Next(0, 4);
                        cloud.SetInWorld(spawnZone.Level.GetPositionOnGrid(3, 3, x, -0.5f), SizeCloudBig * Vector2.One, 0.5f, spawnZone);
                        cloud.SetPatrol(spawnZone.Level.GetPositionOnGrid(3, 3, x, -0.5f), spawnZone.Level.GetPositionOnGrid(3, 3, x, 4), GetPatrolSpeedFromDifficulty(spawnZone.DifficultyLevel));
                        cloud.patrolType = PatrolType.patrolVertical;
                        cloud.sizeCloud = SizeCloud.sizeBig;
                        return true;
                    }
                    else
                    {
                        int x = myRandomGenerator.Next(0, 4);
                        cloud.SetInWorld(spawnZone.Level.GetPositionOnGrid(3, 3, x, 4.5f), SizeCloudBig * Vector2.One, 0.5f, spawnZone);
                        cloud.SetPatrol(spawnZone.Level.GetPositionOnGrid(3, 3, x, 4.5f), spawnZone.Level.GetPositionOnGrid(3, 3, x, 0), GetPatrolSpeedFromDifficulty(spawnZone.DifficultyLevel));
                        cloud.patrolType = PatrolType.patrolVertical;
                        cloud.sizeCloud = SizeCloud.sizeBig;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Queues only live clouds; free slots keep stale state but are never drawn.
        /// </summary>
        public static void DrawAllClouds()
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld)
                    cloud.Draw();
            }
        }

        public static void DrawDebugAllClouds()
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld)
                    cloud.DrawDebug();
            }
        }

        /// <summary>
        /// Update may set IsInWorld false, but that does not change the list, so the foreach stays
        /// valid.
        /// </summary>
        public static void UpdateAllClouds(GameTime elapsedTime)
        {
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld)
                    cloud.Update(elapsedTime);
            }
        }

        /// <summary>
        /// Every live cloud is tested on each call, so a shockwave passed in on several frames can
        /// hit the same cloud once per frame.
        /// </summary>
        public static void ApplyShockwaveDamage(Shockwave shock)
        {

            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld)
                    cloud.DoShockwaveDamage(shock);
            }
        }

        /// <summary>
        /// Static scratch counter, reset at the start of every Count call.
        /// </summary>
        private static int countOfKind = 0;
        /// <summary>
        /// Counts live clouds that match both patrol type and size class; stationary clouds match
        /// only patrolNone.
        /// </summary>
        public static int Count(PatrolType patrolTypeToCount, SizeCloud sizeCloud)
        {
            countOfKind = 0;
            foreach (GlowingCloud cloud in allGlowingClouds)
            {
                if (cloud.IsInWorld && cloud.patrolType == patrolTypeToCount && cloud.sizeCloud == sizeCloud)
                    countOfKind++;
            }

            return countOfKind;
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Builds one pool slot: one physics object covering the cloud's position and size, the
        /// display quad, and an initial Init. Pooled clouds are built with zero size and become
        /// usable only after SetInWorld.
        /// </summary>
        public GlowingCloud(Peldaro in_game, Vector3 position, Vector2 size, float in_SquishFactor)
            : base(in_game, position, size)
        {            
            squishFactor = in_SquishFactor;
            baseSizeFixed = Size;
            baseSize = Size;
            wantedSize = Size;
            basePosition = Position;
            myStatePulse = StatePulse.PulseDown;
            timeToPulse = new TimeSpan(0, 0, 10);
            timeSinceLastPulse = TimeSpan.Zero;
            lifeLostEverySecondPercent = baseLifeLostEverySecondPercent;
            bIsPatrolling = false;
            myStatePatrol = StatePatrol.patrolGoEnd;

            myPhysics = new List<PhysicObject2D>();
            PhysicObject2D currPhysics = new PhysicObject2D(Game, this.GetPosition(), this.GetSize(), this);
            myPhysics.Add(currPhysics);

            MaxLife = baseCloudMaxLife;
            Life = MaxLife;

            myDisplay = new QuadEffect(Game,
                Position,
                Size,
                textureGlowingCloudBlack,
                false);


            Init();
            patrolType = PatrolType.patrolNone;
        }

        /// <summary>
        /// Resets every per-life field so a reused slot keeps nothing from its last use. MaxLife
        /// depends on the zone's difficulty: 0.5 or more gives 320, 0.4 or more gives 240, 0.2 or
        /// more gives 120, and anything lower or no zone gives 60; for example, 0.45 gives 240.
        /// basePosition and baseSize are copied before Init, so Init centres both boxes on the new
        /// point.
        /// </summary>
        public void SetInWorld(Vector3 position, Vector2 size, float in_SquishFactor, SpawnerZone zoneSpawning)
        {
            IsInWorld = true;
            bIsDead = false;
            IsInvulnerableToBullets = false;
            lifeLostEverySecondPercent = baseLifeLostEverySecondPercent;
            Position = position;
            Size = size;
            wantedSize = Size;
            MaxLife = baseCloudMaxLife;
            if (zoneSpawning != null)
            {
                if (zoneSpawning.DifficultyLevel >= 0.5f)
                    MaxLife = 320f;
                else if (zoneSpawning.DifficultyLevel >= 0.4f)
                    MaxLife = 240f;
                else if (zoneSpawning.DifficultyLevel >= 0.2f)
                    MaxLife = 120f;
            }

            Life = MaxLife;
            
            squishFactor = in_SquishFactor;
            baseSizeFixed = Size;
            baseSize = Size;
            basePosition = Position;
            myStatePulse = StatePulse.PulseDown;
            timeToPulse = new TimeSpan(0, 0, 10);
            timeSinceLastPulse = TimeSpan.Zero;
            bIsPatrolling = false;
            myStatePatrol = StatePatrol.patrolGoEnd;

            Init();
            patrolType = PatrolType.patrolNone;
            sizeCloud = SizeCloud.sizeNormal;
            CauseOfDeathNatural = true;
            timeSinceBirth = TimeSpan.Zero;
        }
        #endregion

        /// <summary>
        /// Disposes the display quad once and nulls it; the null checks elsewhere then skip the
        /// display.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (myDisplay != null)
                {
                    myDisplay.Dispose();
                    myDisplay = null;
                }
            }
        }


        /// <summary>
        /// Does not move the cloud; the factories pass the spawn point as start, so the cloud
        /// begins at one end and heads to the other.
        /// </summary>
        public void SetPatrol(Vector3 start, Vector3 end, float speed)
        {
            patrolStart = start;
            patrolEnd = end;
            patrolSpeed = speed;
            bIsPatrolling = true;

            myStatePatrol = StatePatrol.patrolGoEnd;
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);
        }

        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
        }

        /// <summary>
        /// Affects only the visual quad, never the collision size.
        /// </summary>
        public void SetCloudSize(Vector2 cloudSize)
        {
            if(myDisplay != null)
                myDisplay.SetSize(cloudSize);
        }

        public void SetCloudPosition(Vector3 cloudPos)
        {
            if (myDisplay != null)
                myDisplay.SetPosition(cloudPos);
        }



        /// <summary>
        /// The quad is drawn through BlendManager's queue rather than directly.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            if(myDisplay != null)
                BlendManager.Get().addQuadEffectToBlendQueue(myDisplay);
        }

        /// <summary>
        /// sinValue of 0 makes the multiplier exactly 1, so newSize equals baseSize. The physics
        /// box is centred on basePosition using its own size, and the quad using the enlarged size.
        /// For example, a 7.5 medium cloud gets a 7.5 box offset by 3.75 and a 9.375 quad offset by
        /// 4.6875.
        /// </summary>
        public void Init()
        {
            IsInit = true;

            float sinValue = 0;

            lifeLostEverySecondPercent = baseLifeLostEverySecondPercent;
            SetPosition(Position - new Vector3(Size.X / 2f, Size.Y / 2f, 0));
            newSize = baseSize * ((squishFactor - 1f) * sinValue + 1f);
            SetSize(newSize);
            newSize *= sizeOffset;
            SetCloudSize(newSize);
            newPos = basePosition - new Vector3(this.GetSize().X / 2, this.GetSize().Y / 2, 0);
            SetPosition(newPos);
            newPos = basePosition - new Vector3(newSize.X / 2, newSize.Y / 2, 0);
            SetCloudPosition(newPos);

            timeSinceBirth = TimeSpan.Zero;
        }

        /// <summary>
        /// Order per frame: life drain and target size, expiry timer, display animation, pulse
        /// resize, ship damage, then patrol movement. Movement comes last, so this frame's boxes
        /// are centred on the position from before the move.
        /// </summary>
        public override bool Update(GameTime elapsedTime)
        {
            if (!IsInit)
                Init();

            //on actualise la life, et on assigne la wantedSize en fonction de la vie
            if (sizeCloud != SizeCloud.sizeNormal)
            {
                // Example: MaxLife 320 at rate 0.06 over a 1/60 s frame loses 0.32 life. The 0.03
                // term keeps some size at zero life, so a 25-unit big cloud at half life targets
                // (0.5 + 0.03) * 25 = 13.25.
                Life -= (float)elapsedTime.ElapsedRealTime.TotalSeconds * lifeLostEverySecondPercent * MaxLife;
                wantedSize.X = ((Life / MaxLife) + 0.03f) * baseSizeFixed.X;
                wantedSize.Y = ((Life / MaxLife) + 0.03f) * baseSizeFixed.Y;
            }

            // Uses real time and a strict greater-than, so the cloud leaves only once more than
            // timeLife has passed. Clearing IsInWorld here skips OnDeath, so the level is not
            // notified.
            if (IsDieDueToTime)
            {
                timeSinceBirth += elapsedTime.ElapsedRealTime;
                if (timeSinceBirth.CompareTo(timeLife) > 0)
                    IsInWorld = false;
            }

            //on actualise l'animation pour éviter que la texture des clouds augmentent
            myDisplay.Update(elapsedTime);

            // The pulse is timed with game time, unlike life drain, expiry, damage and movement,
            // which use real time.
            timeSinceLastPulse += elapsedTime.ElapsedGameTime;

            //on fait varier baseSize pour rapprocher graduellement la value de wantedSize 
            baseSize = MathTool.Get().Lerp(baseSize, wantedSize, 0.1f, 0.001f);


            //we check the state and we update it properly according to it
            if (myStatePulse == StatePulse.PulseDown)
            {
                // The value is a linear 0-to-1 ratio of elapsed time over timeToPulse, not a sine.
                // PulseDown scales from 1 down to squishFactor; with squish 0.7, halfway (5 s)
                // gives 0.85. On the frame the ratio reaches 1, the phase flips and no resize
                // happens.
                float sinValue = (float)((double)timeSinceLastPulse.Ticks / (double)timeToPulse.Ticks);
                if (sinValue < 1f)
                {
                    newSize = baseSize * ((squishFactor - 1f) * sinValue + 1f);
                    SetSize(newSize);
                    newSize *= sizeOffset;
                    SetCloudSize(newSize);
                    newPos = basePosition - new Vector3(this.GetSize().X / 2, this.GetSize().Y / 2, 0);
                    SetPosition(newPos);
                    newPos = basePosition - new Vector3(newSize.X / 2, newSize.Y / 2, 0);
                    SetCloudPosition(newPos);
                }
                else
                {
                    timeSinceLastPulse = TimeSpan.Zero;
                    myStatePulse = StatePulse.PulseUp;
                }
            }
            else if (myStatePulse == StatePulse.PulseUp)
            {
                // PulseUp runs the reverse ramp, from squishFactor back up to 1, so the size is
                // continuous where the two phases meet.
                float sinValue = (float)((double)timeSinceLastPulse.Ticks / (double)timeToPulse.Ticks);
                if (sinValue < 1f)
                {
                    newSize = baseSize * ((1f - squishFactor) * sinValue + squishFactor);
                    SetSize(newSize);
                    newSize *= sizeOffset;
                    SetCloudSize(newSize);
                    newPos = basePosition - new Vector3(this.GetSize().X / 2, this.GetSize().Y / 2, 0);
                    SetPosition(newPos);
                    newPos = basePosition - new Vector3(newSize.X / 2, newSize.Y / 2, 0);
                    SetCloudPosition(newPos);
                }
                else
                {
                    timeSinceLastPulse = TimeSpan.Zero;
                    myStatePulse = StatePulse.PulseDown;
                }
            }

            // doing the damage stuff - giving it a damage per second and we send it
            foreach (Contestant currContestant in Game.myWorld)
            {
                // Stealthed contestants take no cloud damage even when overlapping.
                if (!currContestant.isStealth)
                {
                    if (this.Collide(currContestant.mySpaceShip))
                    {
                        // Damage is per second times frame length, so the total damage does not
                        // depend on frame rate.
                        currContestant.mySpaceShip.ApplyDamage(DamagePerSecToShip * (float)elapsedTime.ElapsedRealTime.TotalSeconds);
                    }
                }
            }
            
            
            //Here we manage the patrolling
            if (bIsPatrolling)
            {
                // The cloud moves back and forth between the endpoints. It counts as arrived
                // within 1 unit, and the direction is recomputed every frame from the current
                // position. At speed 5 and 1/60 s a step is about 0.083 units, well under the
                // threshold.
                if (myStatePatrol == StatePatrol.patrolGoEnd)
                {
                    var diff = basePosition - patrolEnd;
                    var dist = diff.Length();
                    if (dist < 1)
                    {
                        myStatePatrol = StatePatrol.patrolGoStart;
                    }
                    else
                    {
                        var dir = patrolEnd - basePosition;
                        dir.Normalize();
                        basePosition += dir * patrolSpeed * (float)elapsedTime.ElapsedRealTime.TotalSeconds;
                        
                    }
                }
                else if (myStatePatrol == StatePatrol.patrolGoStart)
                {
                    float dist = (basePosition - patrolStart).Length();
                    if (dist < 1)
                    {
                        myStatePatrol = StatePatrol.patrolGoEnd;
                    }
                    else
                    {
                        var dir = patrolStart - basePosition;
                        dir.Normalize();
                        basePosition += dir * patrolSpeed * (float)elapsedTime.ElapsedRealTime.TotalSeconds;
                    }
                }
            }


            // The result of the base class's update is returned unchanged.
            return base.Update(elapsedTime);
        }

        /// <summary>
        /// Bullets deal half their Power, so a Power of 20 removes 10 life. The target size is
        /// updated at once, so the cloud visibly starts shrinking on the next Update.
        /// </summary>
        public override void OnCollision(GameplayObject2D otherObj)
        {
            base.OnCollision(otherObj);

            if (!IsInvulnerableToBullets)
            {
                if (otherObj is BasicBullet)
                {
                    float damage = ((BasicBullet)otherObj).Power * 0.5f;
                    if (Life > 0 && Life - damage <= 0)
                        CauseOfDeathNatural = false;

                    Life -= damage;

                    wantedSize.X = ((Life / MaxLife) + 0.03f) * baseSizeFixed.X;
                    wantedSize.Y = ((Life / MaxLife) + 0.03f) * baseSizeFixed.Y;
                }
            }
        }

        /// <summary>
        /// Frees the pool slot, plays the death sound only for bullet kills, and reports the cloud
        /// to the level.
        /// </summary>
        public override void OnDeath()
        {
            base.OnDeath();
            IsInWorld = false;


            if (!CauseOfDeathNatural)
            {
                if (SoundManager.IsDeployed)
                    SoundManager.Get().PlayDeathCloud();
            }

            Game.myWorld.myLevel.OnEnnemyDead(this);
        }


        /// <summary>
        /// Measures from the cloud's centre to the shockwave position; only clouds inside the ring,
        /// inclusive at both radii, take a flat 100 damage.
        /// </summary>
        private void DoShockwaveDamage(Shockwave in_shock)
        {
            distCloudToShockwave = (GetCenter() - in_shock.position).Length();
            if ((in_shock.innerRadius <= distCloudToShockwave) && (distCloudToShockwave <= in_shock.outerRadius))
            {
                ApplyDamage(100f);
            }
        }

    }
}
