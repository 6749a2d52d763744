/*
 * Places a timed shelter drawn as a translucent colored disk that shrinks over its lifetime and,
 * unless infinite, sets off a capped number of shockwaves near the ship before flagging itself for
 * removal. The constructor reads the spawner zone's difficulty to pick explosion count, size,
 * interval and shockwave lifetime, then derives the total lifetime that drives the shrink. Update
 * advances three timers, resizes the disk, asks the spawner zone for explosion positions, and
 * stops once every explosion is done and the despawn countdown has gone below zero. A single
 * static BasicEffect, built by the first constructor, is shared by all shelters in Draw.
 */
using System;
using Peldaro.Procedural_Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Ennemies;
using Peldaro.Tools;

namespace Peldaro.Environment
{
    public class Shelter : GameplayObject2D
    {
        /// <summary>
        /// Guards the one-time creation of the shared effect; the first constructed shelter sets it
        /// and nothing resets it.
        /// </summary>
        private static bool isInit = false;
        /// <summary>
        /// Shared by every shelter, so Draw rewrites its matrices and colors for each instance
        /// before rendering.
        /// </summary>
        public static BasicEffect basicShelterEffect;
        public Disk myDiskGraphics;

        private Color myColor;

        private SpawnerZone mySpawnZone;
        
        /// <summary>
        /// Shockwaves created so far, compared against maxNumberOfExplosion, which stays 0 when no
        /// difficulty band matches.
        /// </summary>
        private int numberOfExplosion = 0;
        private int maxNumberOfExplosion;
        
        // TIMER
        public TimeSpan TimeBetweenExplosion = TimeSpan.Zero;
        /// <summary>
        /// Reset to zero at each explosion; the next one fires only once this strictly exceeds
        /// TimeBetweenExplosion.
        /// </summary>
        private TimeSpan TimeSinceLastSpawn = TimeSpan.Zero;
        private TimeSpan timeSinceBegining;

        private Shockwave.ExplosionSize explosionSize = Shockwave.ExplosionSize.Normal;
        private TimeSpan timeShockwaveAlive = new TimeSpan(0,0,5);
        /// <summary>
        /// Despawn countdown: starts at timeOffset, is pushed to timeShockwaveAlive + timeOffset at
        /// each explosion, and removal happens once it is negative.
        /// </summary>
        private TimeSpan timeWaitUntilDespawn = TimeSpan.Zero;
        /// <summary>
        /// Denominator of the shrink fraction in Update; it includes timeOffset, so it is at least
        /// three seconds and never zero.
        /// </summary>
        private TimeSpan timeTotalLife = TimeSpan.Zero;
        private TimeSpan timeOffset = new TimeSpan(0, 0, 3);

        /// <summary>
        /// The -1 set for a missing zone matches none of the difficulty bands, so the no-zone
        /// settings below are kept.
        /// </summary>
        private float DifficultyLevel = 0.0f;

        private bool IsInfinite = false;

        public Shelter(Peldaro in_game, Vector3 in_startPosition, Vector2 size,  Color in_color, SpawnerZone fromZone, bool in_IsInfinite)
            : base(in_game, in_startPosition, size)
        {
            if (!isInit)
            {
                isInit = true;
                initEffect(Game.graphics);
            }
            IsInfinite = in_IsInfinite;
            myColor = in_color;
            // Uses the larger side, so a size of (40, 20) gives an inner size of 10.
            float innerSize = 0.25f * Math.Max(size.X, size.Y);
            float scaleFactor = 0.65f;
            myDiskGraphics = new Disk(0.0f, innerSize, myColor, 40, scaleFactor);
            myDiskGraphics.Load(Game.graphics.GraphicsDevice);
            myDiskGraphics.color = myColor;
            mySpawnZone = fromZone;

            if (mySpawnZone != null)
            {
                DifficultyLevel = mySpawnZone.DifficultyLevel;
            }
            else
            {
                DifficultyLevel = -1.0f;
            }

            // Without a zone the cap is 0, so no shockwave is ever requested and the shelter lives
            // only for the five-second offset.
            if (mySpawnZone == null)
            {
                maxNumberOfExplosion = 0;
                explosionSize = Shockwave.ExplosionSize.Normal;
                TimeBetweenExplosion = new TimeSpan(0, 0, 0, 1);
                timeShockwaveAlive = new TimeSpan(0, 0, 0, 1);
                timeOffset = new TimeSpan(0, 0, 5);
            }
            
            // Bands are closed on the right, so 0.25 takes the first band and 0.5 the second; a
            // zone difficulty outside 0 to 1 keeps the field defaults, including a cap of 0.
            if (0.0f <= DifficultyLevel && DifficultyLevel <= 0.25f)
            {
                maxNumberOfExplosion = 3;
                explosionSize = Shockwave.ExplosionSize.Normal;
                TimeBetweenExplosion = new TimeSpan(0, 0, 0, 4, 0);
                timeShockwaveAlive = new TimeSpan(0, 0, 0, 2, 500);
            }
            if (0.25f < DifficultyLevel && DifficultyLevel <= 0.5f)
            {
                maxNumberOfExplosion = 1;
                explosionSize = Shockwave.ExplosionSize.NormalPlus;
                TimeBetweenExplosion = new TimeSpan(0, 0, 0, 4);
                timeShockwaveAlive = new TimeSpan(0, 0, 0, 4);
            }
            if (0.5f < DifficultyLevel && DifficultyLevel <= 0.75f)
            {
                maxNumberOfExplosion = 6;
                explosionSize = Shockwave.ExplosionSize.Normal;
                TimeBetweenExplosion = new TimeSpan(0, 0, 0, 1);
                timeShockwaveAlive = new TimeSpan(0, 0, 0, 2);
            }
            if (0.75f < DifficultyLevel && DifficultyLevel <= 1.0f)
            {
                maxNumberOfExplosion = 1;
                explosionSize = Shockwave.ExplosionSize.Big;
                TimeBetweenExplosion = new TimeSpan(0, 0, 0, 4);
                timeShockwaveAlive = new TimeSpan(0, 0, 0, 10);
            }

            // The base constructor stores position and size without calling the setters, so these
            // calls are what first place and scale the disk.
            SetPosition(GetPosition());
            SetSize(GetSize());

            timeSinceBegining = TimeSpan.Zero;
            // Example for difficulty 0.6: 6 × 1000 ms, plus 2000 ms of shockwave, plus the 3000 ms
            // offset gives 11000 ms; with no zone it is 0 + 5000 ms.
            double timeToLive = maxNumberOfExplosion * TimeBetweenExplosion.TotalMilliseconds;
            if (maxNumberOfExplosion > 0)
            {
                timeToLive += timeShockwaveAlive.TotalMilliseconds;
            }
            timeToLive += timeOffset.TotalMilliseconds;
            timeTotalLife = new TimeSpan(0, 0, 0, 0, (int)timeToLive);
            // Starting the countdown at the offset lets a shelter with a cap of 0 despawn once
            // that offset has passed.
            timeWaitUntilDespawn = timeOffset;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && myDiskGraphics != null)
            {
                myDiskGraphics.Dispose();
            }
        }

        public override void SetPosition(Microsoft.Xna.Framework.Vector3 newPos)
        {
            base.SetPosition(newPos);
            if (myDiskGraphics != null)
            {
                // The disk sits at the object's center, moved two units along +Z
                // (Vector3.Backward).
                myDiskGraphics.SetPosition(GetCenter() + 2.0f * Vector3.Backward);
            }
        }

        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
            if (myDiskGraphics != null)
            {
                // The disk is scaled to half the object's size, with a depth of 0.1.
                myDiskGraphics.SetSize(new Vector3(0.5f * GetSize(), 0.1f));
            }
        }

        public override bool Update(GameTime elapsedTime)
        {
            // Infinite shelters skip all timers: they never shrink, explode or despawn, and only
            // run the base update.
            if(!IsInfinite)
            {
                TimeSinceLastSpawn += elapsedTime.ElapsedGameTime;
                timeWaitUntilDespawn -= elapsedTime.ElapsedGameTime;
                timeSinceBegining += elapsedTime.ElapsedGameTime;

                // Fraction of lifetime elapsed, squared so the shrink starts slowly and speeds up.
                // At half the lifetime alpha is 0.25, and the disk is at 75% of its full drawn
                // size.
                float alpha = (float)((double)timeSinceBegining.Ticks / (double)timeTotalLife.Ticks);
                alpha *= alpha;

                myDiskGraphics.SetSize(new Vector3(0.5f * GetSize() * (1.0f - alpha), 0.1f));

                // mySpawnZone is used only inside this branch, and with a null zone the cap is 0,
                // so the branch is never entered.
                if (numberOfExplosion < maxNumberOfExplosion && TimeSinceLastSpawn.CompareTo(TimeBetweenExplosion) > 0)
                {
                    TimeSinceLastSpawn = TimeSpan.Zero;
                    Vector3 NextExplosionPosition = mySpawnZone.getRandomPositionNearShip(15.0f);
                    Vector3 camRel = mySpawnZone.getRandomSpawnPositionNearCamera(2.0f);
                    Shockwave.CreateShockwave(NextExplosionPosition, Color.White, elapsedTime, explosionSize, timeShockwaveAlive, camRel, false, 18.0f);
                    // Keeps the shelter alive until the latest shockwave has expired, plus the
                    // offset.
                    timeWaitUntilDespawn = timeShockwaveAlive + timeOffset;
                    numberOfExplosion++;

                }
                // Returns false without calling base.Update, so the base death check does not run
                // on this last frame.
                if (numberOfExplosion >= maxNumberOfExplosion && timeWaitUntilDespawn.CompareTo(TimeSpan.Zero) < 0)
                {
                    RemoveFromWorld = true;
                    return false;
                }
            }
            return base.Update(elapsedTime);
        }

        /// <summary>
        /// Queues the disk with the blend manager instead of rendering it directly.
        /// </summary>
        public void addToBlendDrawingList()
        {
            BlendManager.Get().addDiskToBlendQueue(myDiskGraphics);
        }

        /// <summary>
        /// Treats the shelter as a circle around GetCenter whose diameter is Size.X only. The
        /// distance is 3D, so any Z offset of the point counts.
        /// </summary>
        public bool isInside(Vector3 pointToTest)
        {
            Vector3 dist = pointToTest - GetCenter();
            float distance = dist.Length();
            if (distance <= 0.5f * GetSize().X)
            {
                return true;
            }
            return false;
        }
        public override void Draw()
        {
            base.Draw();
            if (myDiskGraphics != null)
            {
                basicShelterEffect.World = myDiskGraphics.Transformation;
                basicShelterEffect.View = Camera.Get().LookAtMatrix;
                basicShelterEffect.Projection = Camera.Get().ProjectionMatrix;
                basicShelterEffect.AmbientLightColor = myColor.ToVector3();

                basicShelterEffect.DiffuseColor = myColor.ToVector3();
                basicShelterEffect.SpecularColor = myColor.ToVector3();

                // Blending is turned on, depth writes off and culling disabled so both faces of
                // the disk show through. The same three states are set back to blending off, depth
                // writes on and counter-clockwise culling afterwards.
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                Game.graphics.GraphicsDevice.RenderState.CullMode = CullMode.None;

                basicShelterEffect.Begin();
                foreach (EffectPass pass in basicShelterEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    myDiskGraphics.Render();

                    pass.End();
                }
                basicShelterEffect.End();
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                Game.graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
        }

        public override string ToString()
        {
            return "Shelter : " + base.ToString();
        }

        /// <summary>
        /// Runs once per process. The Maroon diffuse and specular set here are replaced by each
        /// shelter's color in Draw.
        /// </summary>
        private static void initEffect(GraphicsDeviceManager in_graphics)
        {
            basicShelterEffect = new BasicEffect(in_graphics.GraphicsDevice, null);
            basicShelterEffect.EnableDefaultLighting();
            basicShelterEffect.LightingEnabled = true;

            basicShelterEffect.DiffuseColor = Color.Maroon.ToVector3();
            basicShelterEffect.SpecularColor = Color.Maroon.ToVector3();
            basicShelterEffect.SpecularPower = 1.0f;

            basicShelterEffect.DirectionalLight0.Enabled = true;
            basicShelterEffect.DirectionalLight0.DiffuseColor = Color.Black.ToVector3();
            basicShelterEffect.DirectionalLight0.SpecularColor = Color.Black.ToVector3();

            basicShelterEffect.DirectionalLight1.Enabled = true;

            // Gives every shelter disk its 75% opacity under the alpha blending enabled in Draw.
            basicShelterEffect.Alpha = 0.75f;
            basicShelterEffect.CommitChanges();
        }
    }
}
