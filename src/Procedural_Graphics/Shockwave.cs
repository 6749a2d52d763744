/*
 * Implements a pooled, ring-shaped explosion that first marks a falling rock's target area and
 * then expands as a damaging ring. InitializeAllShockwave fills the static allShockwave list.
 * CreateShockwave hands out the first instance whose IsInWorld is false and re-arms it through
 * SetInWorld. The static UpdateAllShockwave and DrawAllShockwave drive only the instances that are
 * in the world. Each active instance starts in rockFeedback, where its disk shrinks toward the
 * impact point while particles stream inward. When the rock's Z drops below zero it switches to
 * ExplosionGrowing, where the disk grows, applies damage every tick and frees its slot when its
 * lifetime runs out.
 */
using System;
using System.Collections.Generic;

using Peldaro;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Tools;
using Peldaro.Ennemies;
using Peldaro.Particles;

namespace Peldaro.Procedural_Graphics
{
    public class Shockwave : IDisposable
    {
        #region Static Data

        /// <summary>
        /// These base sizes are multiplied by each size's scale. For example, Normal (0.3) gives a
        /// total size of 1.2 and a ring width of 0.45.
        /// </summary>
        private static float sizeTotalAverage = 4.0f;
        private static float sizeRingAverage  = 1.5f;

        public const float damageBaseToEnnemies = 100.0f;

        // Values for limited explosion disk precision
        private static float alphaM = (-1.0f + (float)Math.Sqrt(5)) / 2.0f;
        /// <summary>
        /// alphaM is about 0.618, and alphaP = 1 - 1/0.618 = 1 - 1.618, which is about -0.618, the
        /// negative of alphaM.
        /// </summary>
        private static float alphaP = 1.0f - 1.0f/alphaM;

        #endregion

        #region Public Data
        public enum ExplosionState
        {
            rockFeedback,
            ExplosionGrowing
        }
        /// <summary>
        /// Reset to rockFeedback on every activation. Update switches it to ExplosionGrowing when
        /// the rock lands.
        /// </summary>
        public ExplosionState stateExplosion;

        public enum ExplosionSize
        {
            Friendly,
            NormalPlus,
            Normal,
            Big
        }
        public ExplosionSize myExplosionSize;

        public Vector3 position;

        #endregion

        #region Private Data
        private float sizeTotal;
        private float sizeRing;
        private Disk myDisk1;
        /// <summary>
        /// hole is sizeTotal minus sizeRing and is passed to the disk as its inner size when the
        /// disk is created.
        /// </summary>
        private float hole;
        private Color color;
        /// <summary>
        /// Game time at which the rock landed. Growth progress is measured from this point.
        /// </summary>
        private TimeSpan beginingOfSW;

        private TimeSpan totalTimeOfSWAverage;
        /// <summary>
        /// Copied from totalTimeOfSWAverage on each activation. The growing phase ends once this
        /// much game time has passed since beginingOfSW.
        /// </summary>
        private TimeSpan totalTimeOfSW;
        private Random randomSeed;
        private float scale;
        private bool bIsAlive;
        private Peldaro Game;
        private int nbSegments;
        /// <summary>
        /// Damage applied on each Update tick while a ship is inside the ring. It is set per size
        /// in both the constructor and SetInWorld.
        /// </summary>
        public float DamagePerTickToShip;
        public float DamagePerTickToShadows;

        FallingRock fallingRock;
        float alpha;
        float sizeBeforeExplosionBase;
        TimeSpan timeRockToFall;
        /// <summary>
        /// Accumulates elapsed time during rockFeedback. Divided by the rock's fall time, it gives
        /// the progress used for alpha and size.
        /// </summary>
        TimeSpan timeFalling;
        float factor;

        // Particles
        ParticleSystem particlesFocusing;
        ParticleSystem particleFocus;

        #endregion

        #region Pool - declarations
        int i;
        int nbParticlesThisFrame;
        double angle;
        Vector3 particlePosition;
        Vector3 particleVelocity;

        Vector3 posInDisk;
        #endregion

        #region Getters/Setters

        #endregion
        #region Functions
        /// <summary>
        /// Must run before any other static member, since they all iterate allShockwave. Every slot
        /// starts with Normal size and out of the world.
        /// </summary>
        public static void InitializeAllShockwave( Peldaro in_game, int nbToInit )
        {
            allShockwave = new List<Shockwave>();
            for( int i = 0; i < nbToInit; ++i )
            {
                // currentTime is passed as null here; the constructor never reads it.
                allShockwave.Add( new Shockwave(in_game, Vector3.Zero, Color.White, null, ExplosionSize.Normal, TimeSpan.Zero, Vector3.Zero, false, 0) );
            }
        }
        public static void RemoveAllShockwaveFromWorld()
        {
            // Only clears the flag. The slot's state is rebuilt by the next SetInWorld.
            foreach( Shockwave SW in allShockwave )
            {
                SW.IsInWorld = false;
            }
        }
        public static void UpdateAllShockwave( GameTime elapsedTime )
        {
            foreach( Shockwave SW in allShockwave )
            {
                if( SW.IsInWorld )
                {
                    // Update returns false when a ring finishes, and that value is ignored here
                    // because the instance has already cleared IsInWorld itself.
                    SW.Update( elapsedTime );
                }
            }
        }

        public static void DrawAllShockwave()
        {
            foreach( Shockwave SW in allShockwave )
            {
                if( SW.IsInWorld )
                {
                    SW.Draw();
                }
            }
        }
        static int countOfSize;

        /// <summary>
        /// Counts only live shockwaves of the given size, so a caller can cap how many of one size
        /// run at once. It uses the static countOfSize, so it is not reentrant.
        /// </summary>
        public static int Count( ExplosionSize sizeToCount)
        {
            countOfSize = 0;
            foreach( Shockwave SW in allShockwave )
            {
                if( SW.IsInWorld )
                {
                    if( SW.myExplosionSize == sizeToCount )
                    {
                        countOfSize++;
                    }
                }
            }
            return countOfSize;
        }
        #endregion

        #region Constructors / Destructor

        #region Initialization
        public static Shockwave CreateShockwave(Vector3 in_position, Color in_color, GameTime currentTime, ExplosionSize in_ExplosionSize, TimeSpan in_averageTimeAlive, Vector3 rockPosition, bool in_friendly, float in_SpeedRock )
        {
            // Scans the pool in order. For example, with a pool of 10 and slots 0 to 3 busy, slot
            // 4 is reused. When every slot is busy nothing is created and null is returned, so
            // callers must handle null.
            foreach (Shockwave SW in allShockwave)
            {
                if (!SW.IsInWorld)
                {
                    return SW.SetInWorld(in_position, in_color, currentTime, in_ExplosionSize, in_averageTimeAlive, rockPosition, in_friendly, in_SpeedRock);
                }
            }

            Console.WriteLine("ERROR SHOCKWAVE CREATION RETURNS NULL");
            return null;
        }
        
        /// <summary>
        /// Private, so instances come only from InitializeAllShockwave. It builds the disk and the
        /// size settings but no particle systems or falling rock. Those come from SetInWorld, which
        /// runs before a slot is ever in the world.
        /// </summary>
        private Shockwave( Peldaro in_game, Vector3 in_position, Color in_color, GameTime currentTime, ExplosionSize in_ExplosionSize, TimeSpan in_averageTimeAlive, Vector3 rockPosition, bool in_friendly, float in_SpeedRock )
        {
            Game = in_game;
            IsFriendly = in_friendly;
            myExplosionSize = in_ExplosionSize;
            position = in_position;
            totalTimeOfSWAverage = in_averageTimeAlive;
            color = in_color;
            speedRock = in_SpeedRock;

            innerRadius = 0;
            outerRadius = 0;

            stateExplosion = ExplosionState.rockFeedback;

            // Per-size settings for segments, scale and damage. Ship damage for NormalPlus and
            // Friendly here (3 and 3) differs from SetInWorld's (12 and 6). SetInWorld runs before
            // a slot enters the world, so its values are the ones in effect.
            if (myExplosionSize == ExplosionSize.NormalPlus)
            {
                nbSegments = 70;
                scale = 0.4f;
                DamagePerTickToShip = 3.0f;
                DamagePerTickToShadows = 0.015f;

            }
            else if( myExplosionSize == ExplosionSize.Friendly )
            {
                nbSegments = 50;
                scale = 0.35f;
                DamagePerTickToShip = 3.0f;
                DamagePerTickToShadows = 0.015f;

            }
            else if (myExplosionSize == ExplosionSize.Normal)
            {
                nbSegments = 40;
                scale = 0.3f;
                DamagePerTickToShip = 16.0f;
                DamagePerTickToShadows = 0.08f;
            }
            else if( myExplosionSize == ExplosionSize.Big )
            {
                scale = 0.6f;
                nbSegments = 100;   
                DamagePerTickToShip = 6.0f;
                DamagePerTickToShadows = 0.03f;
            }

            // Worked for Big (scale 0.6): sizeTotal is 2.4, the pre-explosion size is 4.8, the
            // ring is 0.9 and the hole is 1.5.
            sizeTotal = scale * sizeTotalAverage;
            sizeBeforeExplosionBase = 2.0f * sizeTotal;
            sizeRing = scale * sizeRingAverage;
            hole = sizeTotal - sizeRing;
            alpha = 0.0f;

                // The disk's inner and outer sizes and segment count are fixed here. Since the
                // pool builds every slot as Normal, each disk has inner 0.75, outer 1.2 and 40
                // segments. Later activations only move, resize, fade and recolour it.
                myDisk1 = new Disk(hole, sizeTotal, color, nbSegments, alpha);
                myDisk1.Load(in_game.graphics.GraphicsDevice);
            

            randomSeed = new Random();

            // The disk sits 0.1 along Vector3.Backward, which is +Z in XNA, from the target point.
            myDisk1.SetPosition( position +0.1f*Vector3.Backward );
            myDisk1.SetSize( new Vector3( sizeBeforeExplosionBase ) );
            myDisk1.SetAlpha(0.15f);
            bIsAlive = true;
            totalTimeOfSW = totalTimeOfSWAverage;

            timeFalling = TimeSpan.Zero;

            IsInWorld = false;
        }

        private Shockwave SetInWorld( Vector3 in_position, Color in_color, GameTime currentTime, ExplosionSize in_ExplosionSize, TimeSpan in_averageTimeAlive, Vector3 rockPosition, bool in_friendly, float in_SpeedRock)
        {
            IsFriendly = in_friendly;
            myExplosionSize = in_ExplosionSize;
            position = in_position;
            totalTimeOfSWAverage = in_averageTimeAlive;
            color = in_color;
            speedRock = in_SpeedRock;

            innerRadius = 0;
            outerRadius = 0;

            #region combine all ParticleSystems

            // Shockwaves GUI Particle system
            if(particlesFocusing == null) 
            {
                particlesFocusing = new FocusingParticleSystem(Game, Game.Content, color);
                Game.Components.Add(particlesFocusing);
            }
            else
            {
                // CHANGE COLOR
                ((FocusingParticleSystem)particlesFocusing).Color = color;
            }
            // Shockwaves Gameplay Particle system
            if( particleFocus == null)
            {
                particleFocus = new ExplosionFocusParticleSystem(Game,Game.Content, color);
                Game.Components.Add(particleFocus);
            }
            else
            {
                // CHANGE COLOR
                ((ExplosionFocusParticleSystem)particleFocus).Color = color;
            }

            #endregion

            stateExplosion = ExplosionState.rockFeedback;

            if (myExplosionSize == ExplosionSize.NormalPlus)
            {
                nbSegments = 70;
                scale = 0.4f;
                DamagePerTickToShip = 12.0f;
                DamagePerTickToShadows = 0.015f;

            }
            else if( myExplosionSize == ExplosionSize.Friendly )
            {
                nbSegments = 50;
                scale = 0.35f;
                DamagePerTickToShip = 6.0f;
                DamagePerTickToShadows = 0.015f;

            }
            else if (myExplosionSize == ExplosionSize.Normal)
            {
                nbSegments = 40;
                scale = 0.3f;
                DamagePerTickToShip = 16.0f;
                DamagePerTickToShadows = 0.08f;
            }
            else if( myExplosionSize == ExplosionSize.Big )
            {
                scale = 0.6f;
                nbSegments = 100;   
                DamagePerTickToShip = 6.0f;
                DamagePerTickToShadows = 0.03f;
            }

            sizeTotal = scale * sizeTotalAverage;
            sizeBeforeExplosionBase = 2.0f * sizeTotal;
            sizeRing = scale * sizeRingAverage;
            hole = sizeTotal - sizeRing;
            alpha = 0.0f;

            

            myDisk1.SetPosition(position + 0.1f * Vector3.Backward);
            myDisk1.SetSize(new Vector3(sizeBeforeExplosionBase));
            myDisk1.SetAlpha(0.15f);
            myDisk1.color = color;

            // The rock must exist before the Update call below, which reads its fall time. That
            // call also needs particleFocus, which is set up above.
            fallingRock = FallingRock.CreateFallingRock(rockPosition, in_position, 3.0f, speedRock, in_color);

            bIsAlive = true;
            // Runs the first rockFeedback step at once, so the disk's alpha and size and a first
            // particle are set immediately. timeFalling is reset to zero afterwards, so this
            // step's elapsed time does not count toward the fall.
            this.Update(currentTime);

            totalTimeOfSW = totalTimeOfSWAverage;

            // Converts the fall time to whole milliseconds, truncating. For example, 1.2345 s
            // becomes 1234 ms.
            timeRockToFall = new TimeSpan(0, 0, 0, 0, (int)(fallingRock.timeInSecToFall * 1000.0f));
            timeFalling = TimeSpan.Zero;

            IsInWorld = true;
            return this;
        }
        #endregion

        #region Disposing
        /// <summary>
        /// The finalizer passes false, so it releases nothing. The disk and particle systems are
        /// freed only by an explicit Dispose.
        /// </summary>
        ~Shockwave()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Clearing bIsAlive makes Update and Draw do nothing for this instance from then
                // on.
                bIsAlive = false;
                if(myDisk1 != null)
                {
                    myDisk1.Dispose();
                    myDisk1 = null;
                }
                if (particleFocus != null)
                {
                    particleFocus.Dispose();
                    particleFocus = null;
                }
                if (particlesFocusing != null)
                {
                    particlesFocusing.Dispose();
                    particlesFocusing = null;
                }
            }
        }
        #endregion
        #endregion

        #region Use Functions

        #region Shock Wave Visual Behavior

        private bool Update(GameTime gameTime)
        {
            if (bIsAlive)
            {
                if (stateExplosion == ExplosionState.rockFeedback)
                {
                    timeFalling += gameTime.ElapsedGameTime;
                    // factor rises from 0 as the rock falls. For example, 0.5 s into a 2 s fall
                    // gives 0.5. That value interpolates alpha between 0.2 and 0.75, and size
                    // between sizeBeforeExplosionBase and 0.2.
                    factor = (float)timeFalling.TotalSeconds / fallingRock.timeInSecToFall;

                    alpha = MathTool.Get().Lerp(0.2f, 0.75f, factor, 0.01f);

                    myDisk1.SetAlpha(alpha);

                    Vector3 size = new Vector3(MathTool.Get().Lerp(sizeBeforeExplosionBase, 0.2f, factor, 0.01f));
                    myDisk1.SetSize(size);

                    #region particle pour le disque qui tourne
                    // Adds one inward particle per frame at a random angle, with a radius within
                    // 0.2 of the current disk size, drawn separately for X and Y. For example,
                    // size 2.4 gives a radius of 2.2 to 2.6. The particle moves toward the centre
                    // at speed 3.
                    double angle = randomSeed.NextDouble() * Math.PI*2;

                    Vector3 posInDisk = position + new Vector3((float)Math.Cos(angle) * (size.X -0.2f + (float)randomSeed.NextDouble()*0.4f) , (float)Math.Sin(angle) * (size.Y -0.2f + (float)randomSeed.NextDouble() * 0.4f), 0 );

                    Vector3 particleVelocity = position - posInDisk; 
                    particleVelocity.Normalize();
                    particleVelocity *= 3;

                    particleFocus.AddParticle( posInDisk , particleVelocity);
                    #endregion


                    // The rock landing ends the feedback phase. The start time is taken from
                    // TotalGameTime and the disk is reset to unit size. The sound plays once
                    // because the state changes immediately.
                    if (fallingRock.Position.Z < 0.0f)
                    {
                        fallingRock.RemoveFromWorld();
                        fallingRock = null;
                        stateExplosion = ExplosionState.ExplosionGrowing;
                        this.beginingOfSW = gameTime.TotalGameTime;
                        myDisk1.SetAlpha(0.35f);
                        SoundManager.Get().DoSFX("Bombe radiale");
                        // fin de l'anim  en sizeExtent = 1
                        myDisk1.SetSize(1,1,0.1f);
                    }
                    return true;
                }

                else if (stateExplosion == ExplosionState.ExplosionGrowing)
                {
                    // Radii come from the disk size set on the previous Update, so damage checks
                    // run one tick behind the visual growth. On the first growing tick the size is
                    // the 1 set when the rock landed.
                    innerRadius = myDisk1.smallR * myDisk1.GetSizeX();
                    outerRadius = myDisk1.bigR * myDisk1.GetSizeX();

                    // Friendly rings damage shadows and enemies once per tick, but never ships.
                    if (IsFriendly)
                    {
                        // Focus Wisps (shadows)
                        Vector2 worldXYpos = new Vector2(position.X, position.Y);
                        ShadowManager.Get().ApplyShockwaveDamage(worldXYpos, innerRadius, outerRadius, DamagePerTickToShadows);


                        // Focus Wanderer
                        Wanderer.ApplyShockwaveDamage(this);
                        WandereringEye.ApplyShockwaveDamage(this);
                        GlowingCloud.ApplyShockwaveDamage(this);
                    }

                    // Ships take damage on every tick they spend between the two radii, measured
                    // as 3D distance from the centre. Friendly rings skip ships.
                    foreach (Contestant eachContestant in Game.myWorld)
                    {
                        Vector3 distVector = eachContestant.mySpaceShip.GetCenter() - position;
                        float distF = distVector.Length();

                        if (!IsFriendly && innerRadius <= distF && distF <= outerRadius)
                        {
                            eachContestant.mySpaceShip.ApplyDamage(DamagePerTickToShip);
                        }
                    }

                    float factor, scaleFactor;
                    Vector3 sizeVec;

                    // Progress through the growing phase. For example, 1000 ms after landing with
                    // a 2000 ms lifetime gives 0.5. Once it exceeds 1 the slot is freed and false
                    // is returned before any further resizing.
                    factor = (float)(gameTime.TotalGameTime.Subtract(beginingOfSW).TotalMilliseconds / totalTimeOfSW.TotalMilliseconds);

                    if (factor > 1)
                    {
                        IsInWorld = false;
                        return false;
                    }

                    // The size grows as (factor+1)^(8*scale)*3*scale times sizeTotal. For Normal
                    // (0.3) the multiplier is 0.9 at factor 0, about 2.38 at 0.5 and about 4.75 at
                    // 1, so the disk size goes from about 1.08 to 5.70.
                    scaleFactor = (float)Math.Pow(factor + 1.0f, scale * 8.0f) * scale * 3.0f;
                    sizeVec = new Vector3(sizeTotal * scaleFactor);
                    myDisk1.SetSize(sizeVec);


                    nbParticlesThisFrame = 0;

                    // Random.Next's upper bound is exclusive. Normal therefore always emits 3
                    // particles, NormalPlus and Friendly emit 3 to 5, and Big emits 6 to 11.
                    if (myExplosionSize == ExplosionSize.Normal)
                    {
                        nbParticlesThisFrame = randomSeed.Next(3, 4);
                    }
                    else if (myExplosionSize == ExplosionSize.NormalPlus)
                    {
                        nbParticlesThisFrame = randomSeed.Next(3, 6);
                    }
                    else if (myExplosionSize == ExplosionSize.Big)
                    {
                        nbParticlesThisFrame = randomSeed.Next(6, 12);
                    }
                    else if (myExplosionSize == ExplosionSize.Friendly)
                    {
                        nbParticlesThisFrame = randomSeed.Next(3, 6);
                    }

                    #region particle pour le disque qui tourne
                    for (i = 0; i < nbParticlesThisFrame; i++)
                    {
                        angle = randomSeed.NextDouble() * Math.PI * 2;

                        // Each particle gets a random radius between the disk's smallR and bigR,
                        // chosen separately for X and Y. The radius is scaled by the disk's width
                        // and depth, and the particle flies outward from the centre at speed 12.
                        posInDisk = new Vector3((float)Math.Cos(angle) * (myDisk1.smallR + (float)randomSeed.NextDouble() * (myDisk1.bigR - myDisk1.smallR)) , (float)Math.Sin(angle) *  (myDisk1.smallR + (float)randomSeed.NextDouble() *  (myDisk1.bigR - myDisk1.smallR)), 0 );
                        posInDisk.X *= myDisk1._width;
                        posInDisk.Y *= myDisk1._depth;

                        particlePosition = position + posInDisk;

                        particleVelocity = (particlePosition - position);
                        particleVelocity.Normalize();
                        particleVelocity *= 12;
                        particlesFocusing.AddParticle(particlePosition, particleVelocity);
                    }
                    #endregion
                }
            }
            return true;
        }

        private void Draw()
        {
            if (bIsAlive)
            {
                // Both phases hand the current camera to the two particle systems. Only the
                // growing phase queues the disk for blended drawing, so the disk is not drawn
                // during the fall.
                if (stateExplosion == ExplosionState.rockFeedback)
                {
                    particlesFocusing.SetCamera(Camera.Get().LookAtMatrix, Camera.Get().ProjectionMatrix);
                    particleFocus.SetCamera(Camera.Get().LookAtMatrix, Camera.Get().ProjectionMatrix);
                }
                else if (stateExplosion == ExplosionState.ExplosionGrowing)
                {
                    particlesFocusing.SetCamera(Camera.Get().LookAtMatrix, Camera.Get().ProjectionMatrix);
                    particleFocus.SetCamera(Camera.Get().LookAtMatrix, Camera.Get().ProjectionMatrix);
                    BlendManager.Get().addDiskToBlendQueue(myDisk1);
                }
            }
        }
        #endregion

        #endregion // use functions

        #region Check Collisions
        /// <summary>
        /// Recomputed on each growing-phase Update and reset to 0 on activation. They are public,
        /// and the enemy damage calls receive this instance.
        /// </summary>
        public float innerRadius, outerRadius;
        float speedRock;
        /// <summary>
        /// IsInWorld marks a pool slot as active. Only SetInWorld sets it true; Update's timeout
        /// and RemoveAllShockwaveFromWorld set it false.
        /// </summary>
        bool IsFriendly = false;
        bool IsInWorld = false;

        #endregion

        #region Static member

        /// <summary>
        /// The shared pool. It is null until InitializeAllShockwave runs.
        /// </summary>
        public static List<Shockwave> allShockwave;
        #endregion
    }
}
