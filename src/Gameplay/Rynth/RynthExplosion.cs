/*
 * Keeps a fixed pool of RynthExplosion objects in a static list and recycles them instead of
 * allocating during play. InitializeAllRynthExplosions must run first: it builds the shared random
 * generator and colour table that the constructor reads, then fills the pool.
 * CreateNewRynthExplosionAt activates the first idle entry, and the static Update, Draw and
 * DrawDebug loops touch only entries flagged as in the world. Free hands an entry back to the pool
 * and spawns a shockwave. Each instance moves its display and its RynthCell together through
 * SetPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldaro.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Peldaro.Procedural_Graphics;
using Peldaro.Environment;

namespace Peldaro.Gameplay.Rynth
{
    public class RynthExplosion : GameplayObject2D
    {
        public SimpleShipDisplay myDisplay;

        private float _angleDirection;

        public RynthCell myCell;

        /// <summary> 2d version of the current position of the spapceShip. </summary>
        private Vector2 position2D;
        /// <summary>
        /// 2d version of the wanted position (whether the player is controlling or an IA)
        /// </summary>
        private Vector2 positionWanted2D;

        /// <summary>
        /// Outline corners of the display, read as 3D points in Update and copied into 2D vectors
        /// for the line drawing in Draw.
        /// </summary>
        private Vector3 posPointy;
        private Vector2 pointy;

        private Vector3 botLeft;
        private Vector2 botLeft2;

        private Vector3 botRight;
        private Vector2 botRight2;

        /// <summary>
        /// Pool flag: false means the entry is idle and CreateNewRynthExplosionAt may hand it out
        /// again.
        /// </summary>
        bool IsInWorld;

        // Multiton
        public static List<RynthExplosion> allRynthExplosion;

        static System.Random myRandomGenerator;

        /// <summary>
        /// Five colours. The constructor picks one at random per instance, and it stays with that
        /// entry while it is recycled.
        /// </summary>
        private static List<Color> colorIndex;
        private Color myColor;
        /// <summary>
        /// Static scratch counter overwritten by every Count call.
        /// </summary>
        static int countInWorld;

        /// <summary>
        /// Must run before any instance is constructed, because the constructor reads
        /// myRandomGenerator and colorIndex. Each call replaces the list with nbToInit idle entries
        /// of unit size at the origin.
        /// </summary>
        public static void InitializeAllRynthExplosions(Peldaro Game, int nbToInit)
        {
            myRandomGenerator = new Random();
            colorIndex = new List<Color>();
            colorIndex.Add(Color.Blue);
            colorIndex.Add(Color.Green);
            colorIndex.Add(Color.Indigo);
            colorIndex.Add(Color.Red);
            colorIndex.Add(Color.Yellow);

            allRynthExplosion = new List<RynthExplosion>();

            for (int i = 0; i < nbToInit; i++)
            {
                allRynthExplosion.Add(new RynthExplosion(Game, Vector3.Zero, Vector2.One));
            }
        }

        /// <summary>
        /// If there still are orbs to create, create the first one not in world and set it in world
        /// </summary>
        /// <param name="position">the position where the create would be</param>
        /// <returns>true if there were an orb to create</returns>
        public static bool CreateNewRynthExplosionAt(Vector3 position)
        {
            // Scans in list order. When every entry is in the world, nothing is created and false
            // is returned, so callers must cope with a dropped explosion.
            foreach (RynthExplosion cur in allRynthExplosion)
            {
                if (!cur.IsInWorld)
                {
                    cur.SetInWorld(position);
                    return true;
                }
            }
            return false;
        }

        public static void RemoveAllRynthExplosionsFromWorld()
        {
            // Only clears the pool flag; bIsDead keeps its value until SetInWorld resets it.
            foreach (RynthExplosion cur in allRynthExplosion)
            {
                cur.IsInWorld = false;
            }
        }

        public static void UpdateAllRynthExplosions(GameTime elapsedTime)
        {
            foreach (RynthExplosion cur in allRynthExplosion)
            {
                if (cur.IsInWorld)
                {
                    cur.Update(elapsedTime);
                }
            }
        }

        public static void DrawAllRynthExplosions()
        {
            foreach (RynthExplosion cur in allRynthExplosion)
            {
                if (cur.IsInWorld)
                {
                    cur.Draw();
                }
            }
        }

        public static void DrawDebugAllRynthExplosions()
        {
            foreach (RynthExplosion cur in allRynthExplosion)
            {
                if (cur.IsInWorld)
                {
                    cur.DrawDebug();
                }
            }
        }

        /// <summary>
        /// Walks the whole pool on each call and counts only active entries.
        /// </summary>
        public static int Count()
        {
            countInWorld = 0;
            foreach (RynthExplosion cur in allRynthExplosion)
            {
                if (cur.IsInWorld)
                    ++countInWorld;
            }
            return countInWorld;
        }

        public Vector3 WantedOrientation = Vector3.Zero;

        private Vector3 _wantedOrientationBeforeCollision = Vector3.Zero;
        private Vector3 _nextPositionBeforeCollision = Vector3.Zero;

        private Vector3 _dist = Vector3.Zero;

        public RynthExplosion(Peldaro in_game, Vector3 in_position, Vector2 in_size)
            : base(in_game, in_position, in_size)
        {
            Speed = 1.6666667e-07f;
            myDisplay = new SimpleShipDisplay(in_game);
            SetPosition(GetPosition());
            SetSize(GetSize());
            myPhysics = new List<PhysicObject2D>();
            PhysicObject2D physicsToAdd = new PhysicObject2D(Game, GetPosition(), GetSize(), this);
            myPhysics.Add(physicsToAdd);
            // The SetPosition call above ran before myCell existed, which is why SetPosition
            // null-checks the cell.
            myCell = new RynthCell(in_game, this);

            IsInWorld = false;

            // Next(0, 5) returns 0 to 4, matching the five entries of colorIndex.
            int randomColor = myRandomGenerator.Next(0, 5);
            myColor = colorIndex[randomColor];
            myDisplay.SpaceShipDisplay.Color = myColor;
            myCell.SetColor(myColor);
        }

        private void SetInWorld(Vector3 position)
        {
            // Assigning Position and then calling SetPosition(GetPosition()) also pushes the new
            // place to the display and the cell.
            Position = position;
            SetPosition(GetPosition());
            bIsDead = false;

            // Both the explosion and its cell are revived so they take part again.
            myCell.bIsDead = false;

            IsInWorld = true;
        }

        ~RynthExplosion()
        {
            Dispose(false);
        }

        /// <summary> Dispose the object </summary>
        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary> Dispose the display if necessary </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The display is released only on an explicit Dispose; the finalizer path runs just
            // the base class.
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
        /// Update the cell and the outline points of the display.
        /// </summary>
        /// <param name="elapsedTime">Time elapsed since the last frame</param>
        /// <returns>The result of the base update</returns>
        public override bool Update(GameTime elapsedTime)
        {
            if (myCell != null)
            {
                myCell.Update(elapsedTime);
            }

            // The corners are cached here, so Draw uses the outline from the most recent Update.
            posPointy = myDisplay.SpaceShipDisplay.getPointyPart();
            pointy.X = posPointy.X;
            pointy.Y = posPointy.Y;

            botLeft = myDisplay.SpaceShipDisplay.getBottomLeft();
            botLeft2.X = botLeft.X;
            botLeft2.Y = botLeft.Y;

            botRight = myDisplay.SpaceShipDisplay.getBottomRight();
            botRight2.X = botRight.X;
            botRight2.Y = botRight.Y;


            return base.Update(elapsedTime);
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);

            if (myDisplay != null)
            {
                // The display is placed at the center, while the cell gets the raw position passed
                // in.
                myDisplay.SetPosition(GetCenter());
            }

            if(myCell != null)
            {
                myCell.SetPosition(newPos);
            }
        }

        /// <summary> Change the size of the current SpaceShip </summary>
        /// <param name="size"> The new size</param>
        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
            if (myDisplay != null)
                myDisplay.SetSize(new Vector3(newSize.X, newSize.Y, 0));
        }

        /// <summary>
        /// Draw the current SpaceShip and its outline.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            myDisplay.Draw();

            myCell.addToBlendDrawingList();

            // Depth testing is turned off so the black outline draws over the shape, then switched
            // back on after End.
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
            // LineList takes vertex pairs. The six vertices give three edges: bottom-left to tip,
            // tip to bottom-right, and bottom-right back to bottom-left.
            ShadowManager.shadowBatch.Begin(PrimitiveType.LineList);
            ShadowManager.shadowBatch.AddVertex(botLeft2, Color.Black);
            ShadowManager.shadowBatch.AddVertex(pointy, Color.Black);

            ShadowManager.shadowBatch.AddVertex(pointy, Color.Black);
            ShadowManager.shadowBatch.AddVertex(botRight2, Color.Black);

            ShadowManager.shadowBatch.AddVertex(botRight2, Color.Black);
            ShadowManager.shadowBatch.AddVertex(botLeft2, Color.Black);

            ShadowManager.shadowBatch.End();
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
        }

        /* === Life functions ==== */

        /// <summary>
        /// Remove some life to the SpaceShip, not going under zero
        /// </summary>
        /// <param name="damage">the damages it will receive</param>
        private void ApplyDamage(float damage)
        {
            // Clamped at zero: Life 5 taking 8 damage ends at 0, not -3.
            Life = Math.Max(0, Life - damage);
        }

        /// <summary>
        /// Add some life to the SpaceShip, cutting it to the maximum if over it
        /// </summary>
        /// <param name="lifeGained">the lifeGained</param>
        private void GainLife(float lifeGained)
        {
            // Clamped to MaxLife: with MaxLife 10, Life 8 gaining 5 ends at 10.
            Life = Math.Min(MaxLife, Life + lifeGained);
        }

        public override string ToString()
        {
            return "Rynth Explosion : " + base.ToString();
        }

        public override void OnDeath()
        {
            base.OnDeath();
            
        }

        public virtual void Free(Contestant contestantFreeRynth, GameTime currentTime)
        {
            // Hands the entry back to the pool immediately, so it can be reused within the same
            // frame.
            IsInWorld = false;
            bIsDead = true;
            myCell.bIsDead = true;

            // The shockwave goes from the explosion center toward a point two units around the
            // camera and lasts 750 ms.
            Vector3 posShockwave = getRandomSpawnPositionNearCamera(2.0f);
            Shockwave.CreateShockwave(GetCenter(), myColor, currentTime, Shockwave.ExplosionSize.Friendly, TimeSpan.FromMilliseconds(750), posShockwave,true,45);
            PlayFreeSound();
        }

        public Vector3 getRandomSpawnPositionNearCamera(float distToCamera)
        {
            // The angle is uniform over a full turn, so the point lies on a circle of radius
            // distToCamera around the camera in X and Y, raised 2 units in Z. For example, angle 0
            // with distance 2 gives camera + (2, 0, 2).
            double randomAngle = myRandomGenerator.NextDouble() * Math.PI * 2.0;
            Vector3 camPos = Camera.Get().Position;
            Vector3 translation = new Vector3((float)Math.Cos(randomAngle) * distToCamera, (float)Math.Sin(randomAngle) * distToCamera, 2.0f);
            return camPos + translation;
        }

        /// <summary>
        /// Empty here, as are the two bonus hooks below; derived explosions can override them.
        /// </summary>
        protected virtual void PlayFreeSound()
        {
            
        }

        protected virtual void ApplyBonus(SpaceShip spaceShipAttached)
        {
            
        }

        protected virtual void RemoveBonus(SpaceShip spaceShipAttached)
        {
            
        }

    }
}
