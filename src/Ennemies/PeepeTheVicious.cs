/*
 * Enemies that move around the level carrying a translucent cone-shaped view area. Every Update
 * rebuilds that area as a 2D triangle from the enemy's center, orientation, viewDistance and
 * viewAngle, and damages each contestant's ship whose center lies inside it. A parent can
 * periodically release MiniPeepe instances from a static pool; these live for a fixed time and are
 * updated and drawn through static methods. The lighting effect, debug line batch and random
 * generator are static, shared by all instances and built by the first one constructed, while each
 * instance releases its own cone mesh and AI in Dispose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Tools;
using Peldaro.Procedural_Graphics;
using Peldaro.AI;

namespace Peldaro.Ennemies
{
    public class PeepeTheVicious : EnnemyBasic
    {
        private Vector3 SizeV3 = Vector3.Zero;
        private Sphere blueStupidSphere;
        private Cube viewCone;
        public static BasicEffect basicStupidBlueEffect;
        public static PrimitiveBatch debugBatch;


        /// <summary>
        /// Added to the center when placing the cone mesh, lifting it 0.5 on Z.
        /// </summary>
        protected Vector3 offsetToSeeDisplay = new Vector3(0, 0, 0.5f);

        public float viewAngle ;
        public float viewDistance;

        public Vector2 coneCenter;
        public Vector2 coneLeft;
        public Vector2 coneRight;

        /// <summary>
        /// Vector from the cone apex to the middle of its far edge, viewDistance long.
        /// </summary>
        private Vector2 pointingTo;

        private float DifficultyLevel;

        /// <summary>
        /// Applied on every Update during which a ship is inside the cone, so total damage grows
        /// with the number of frames spent there.
        /// </summary>
        protected float DamagePerTickToShip = 5;

        public float angleViewInRadian;

        /// <summary>
        /// Only used when bSpawnMiniPeepe is set; Level12 replaces it with a random value between 8
        /// and 12 seconds.
        /// </summary>
        public TimeSpan timeBetweenSpawns = new TimeSpan(0, 0, 10);
        TimeSpan timeSinceLastMiniSpawn = TimeSpan.Zero;
        public bool bSpawnMiniPeepe;
        public int nbMiniToSpawn = 3;
        private bool bSpawnMiniInit = false;

        public PeepeTheVicious(Peldaro in_game, Vector3 in_pos, float in_speed, float in_angle, float in_viewSize, float in_difficulty)
            : base(in_game, in_pos, new Vector2(0.35f, 0.35f))
        {
            // initEffect must run before the random generator below is used, and the static flag
            // limits it to one run across all instances.
            if (!isInit)
            {
                initEffect(in_game.graphics);
                isInit = true;
            }
            DifficultyLevel = in_difficulty;

            // The mesh is sized from the angle and view-size arguments here, and again through
            // UpdateCone at the end of the constructor.
            viewCone = new Cube(Cube.CubeAlignMode.CenteredFaceAndPointyInversed);
            viewCone.Color = new Color((byte)0, (byte)0, (byte)0, (byte)200);
            Color pointyColor = new Color((byte)0, (byte)0, (byte)0, (byte)20); 
            viewCone.Load(Game.graphics.GraphicsDevice);
            viewCone.SetSize(in_angle, 0.1f, in_viewSize);
            viewCone.PointyColor = pointyColor;

            // Random X and Y, each in [-1, 1), normalized into a unit facing direction in the play
            // plane.
            float x = (((float)myRandomGenerator.NextDouble() * 200) - 100) / 100;
            float y = (((float)myRandomGenerator.NextDouble() * 200) - 100) / 100;
            float z = 0;
            Orientation = new Vector3(x, y, z);
            Orientation.Normalize();

            // MiniPeepe disposes and replaces this AI in its own constructor.
            this.AI = new PeepeAI(this);

            myPhysics = new List<PhysicObject2D>();
            PhysicObject2D currentPhysic = new PhysicObject2D(Game, GetPosition(), GetSize(), this);
            currentPhysic.doDebug = true;
            myPhysics.Add(currentPhysic);

            Speed = in_speed;
            baseSpeed = Speed;

            // Re-applying size and position goes through the overrides, which place the cone mesh
            // now that it exists.
            SetSize(GetSize());
            SetPosition(GetPosition());
            Speed = in_speed;

            // The debug batch is static, so only the first enemy builds it.
            if (debugBatch == null)
                debugBatch = new PrimitiveBatch(in_game.GraphicsDevice, false);

            viewAngle = in_angle;
            viewDistance = in_viewSize;
            MaxLife = 20;
            Life = MaxLife;

            coneCenter.X = GetCenter().X;
            coneCenter.Y = GetCenter().Y;
            // Cone as a triangle: the apex is at the center, the far edge is centered viewDistance
            // ahead, and viewAngle is used as that edge's full width. With orientation (1, 0),
            // viewDistance 20 and viewAngle 15, the corners sit at center + (20, 7.5) and center +
            // (20, -7.5).
            pointingTo.X = viewDistance * Orientation.X;
            pointingTo.Y = viewDistance * Orientation.Y;

            // Rotating pointingTo by +90° and -90° gives the two sideways directions, which are
            // normalized and then scaled to half the width.
            coneLeft.X = -pointingTo.Y;
            coneLeft.Y = pointingTo.X;
            coneLeft.Normalize();
            coneLeft = coneLeft * viewAngle / 2;

            coneRight.X = pointingTo.Y;
            coneRight.Y = -pointingTo.X;
            coneRight.Normalize();
            coneRight = coneRight * viewAngle / 2;

            coneLeft = coneCenter + pointingTo + coneLeft;
            coneRight = coneCenter + pointingTo + coneRight;

            Vector2 toConeLeft = coneLeft - coneCenter;
            toConeLeft.Normalize();
            Vector2 toConeRight = coneRight - coneCenter;
            toConeRight.Normalize();

            // Real apex angle from the two edge directions; in the example, 2·atan(7.5 / 20) ≈
            // 0.72 radians.
            angleViewInRadian = (float)Math.Acos(Vector2.Dot(toConeLeft, toConeRight));

            UpdateCone();
           

        }

        public void addToBlendDrawingList()
        {
            BlendManager.Get().addPeepeToBlendQueue(this);
        }

        /// <summary>
        /// Draws the enemy, then the cone with the shared effect; blending is enabled and depth
        /// writes disabled only while the translucent cone renders, and both are restored
        /// afterward.
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            if (basicStupidBlueEffect != null)
            {
                basicStupidBlueEffect.World = viewCone.Transformation;
                basicStupidBlueEffect.View = Camera.Get().LookAtMatrix;
                basicStupidBlueEffect.Projection = Camera.Get().ProjectionMatrix;
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                basicStupidBlueEffect.Begin();
                foreach (EffectPass pass in basicStupidBlueEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    viewCone.Render();
                    pass.End();
                }
                basicStupidBlueEffect.End();
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }

        }

        /// <summary>
        /// Also calls Draw, then outlines the damage triangle as three green segments of two
        /// vertices each, and marks the center in red and the position in yellow.
        /// </summary>
        public override void DrawDebug()
        {
            base.DrawDebug();

            Draw();
            debugBatch.Begin(PrimitiveType.LineList);
            debugBatch.AddVertex(coneCenter, Color.Green);
            debugBatch.AddVertex(coneLeft, Color.Green);
            debugBatch.AddVertex(coneLeft, Color.Green);
            debugBatch.AddVertex(coneRight, Color.Green);
            debugBatch.AddVertex(coneRight, Color.Green);
            debugBatch.AddVertex(coneCenter, Color.Green);
            debugBatch.End();

            debugBatch.Begin(PrimitiveType.PointList);
            debugBatch.AddVertex(GetCenter(), Color.Red);
            debugBatch.AddVertex(GetPosition(), Color.Yellow);
            debugBatch.End();


        }

        public override bool Update(GameTime elapsedTime)
        {
            // Same triangle construction as in the constructor, redone each frame so it follows
            // movement and orientation changes.
            coneCenter.X = GetCenter().X;
            coneCenter.Y = GetCenter().Y;
            pointingTo.X = viewDistance * Orientation.X;
            pointingTo.Y = viewDistance * Orientation.Y;

            coneLeft.X = -pointingTo.Y;
            coneLeft.Y = pointingTo.X;
            coneLeft.Normalize();
            coneLeft = coneLeft * viewAngle / 2;

            coneRight.X = pointingTo.Y;
            coneRight.Y = -pointingTo.X;
            coneRight.Normalize();
            coneRight = coneRight * viewAngle / 2;


            coneLeft = coneCenter + pointingTo + coneLeft;
            coneRight = coneCenter + pointingTo + coneRight;

            // Each contestant's ship center is tested in 2D, ignoring Z.
            foreach (Contestant currentContestant in Game.myWorld)
            {
                
                Vector2 vectorToTest = new Vector2(currentContestant.mySpaceShip.GetCenter().X, currentContestant.mySpaceShip.GetCenter().Y);

                if (MathTool.Get().IsInsideTriangle(vectorToTest, coneCenter, coneLeft, coneRight))
                {
                    currentContestant.mySpaceShip.ApplyDamage(DamagePerTickToShip);
                }
            }


            if (bSpawnMiniPeepe)
            {
                timeSinceLastMiniSpawn += elapsedTime.ElapsedGameTime;

                //Check if it's time to spawn a new mini peepe
                if (!bSpawnMiniInit || (timeSinceLastMiniSpawn.CompareTo(timeBetweenSpawns) > 0))
                {
                    bSpawnMiniInit = true;

                    timeSinceLastMiniSpawn = TimeSpan.Zero;
                    
                    //Spawn all Minis
                    for (int i = 0; i < nbMiniToSpawn; i++)
                    {
                        // Takes a free mini from the static pool; if none is free, the call
                        // returns false and that mini does not appear.
                        MiniPeepe.CreateNewMiniPeepeAt(GetCenter());
                    }
                }
            }
            return base.Update(elapsedTime);
        }

        /// <summary>
        /// Keeps the cone mesh on the center; the null check covers any call made before viewCone
        /// is created.
        /// </summary>
        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);

            if (viewCone != null)
            {
                viewCone.SetPosition(GetCenter() + offsetToSeeDisplay);
            }
        }
        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
        }
        public override void SetRotation(float rotX, float rotY, float rotZ)
        {
            base.SetRotation(rotX, rotY, rotZ);

            if (viewCone != null)
            {
                viewCone.SetRotation(rotX, rotY, rotZ);
            }
        }

        /// <summary>
        /// The main cone color is used as given; the pointy color reuses its RGB with the separate
        /// alpha.
        /// </summary>
        public void changeColor(Color newColor, byte alphaPointy)
        {
            viewCone.Color = newColor;
            Color pointyColor = new Color(newColor.R, newColor.G, newColor.B, alphaPointy);
            viewCone.PointyColor = pointyColor;
        }

        /// <summary>
        /// Only this method resizes the rendered mesh. Update recomputes the damage triangle but
        /// not the mesh, so call this after changing viewAngle or viewDistance.
        /// </summary>
        public virtual void UpdateCone()
        {
            viewCone.SetSize(viewAngle, 0.1f, viewDistance);
        }

        /// <summary>
        /// Releases the owned sphere, cone and AI and nulls them, so a second dispose skips them;
        /// the shared static effect and batch are left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (blueStupidSphere != null)
                {
                    blueStupidSphere.Dispose();
                    blueStupidSphere = null;
                }

                if (viewCone != null)
                {
                    viewCone.Dispose();
                    viewCone = null;
                }
                if (AI != null)
                {
                    AI.Dispose();
                    AI = null;
                }
            }
        }

        static bool isInit = false;
        public static Random myRandomGenerator;
        public float baseSpeed;

        /// <summary>
        /// Creates the shared random generator and the shared lit, translucent effect (alpha 0.6)
        /// that draws every cone.
        /// </summary>
        private static void initEffect(GraphicsDeviceManager in_graphics)
        {
            myRandomGenerator = new Random();
            basicStupidBlueEffect = new BasicEffect(in_graphics.GraphicsDevice, null);
            basicStupidBlueEffect.EnableDefaultLighting();
            basicStupidBlueEffect.LightingEnabled = true;
            basicStupidBlueEffect.DiffuseColor = Color.White.ToVector3();
            basicStupidBlueEffect.SpecularColor = Color.White.ToVector3();
            basicStupidBlueEffect.SpecularPower = 1.0f;
            basicStupidBlueEffect.DirectionalLight0.Enabled = true;
            basicStupidBlueEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
            basicStupidBlueEffect.DirectionalLight0.SpecularColor = Color.Black.ToVector3();
            basicStupidBlueEffect.DirectionalLight1.Enabled = true;
            basicStupidBlueEffect.Alpha = 0.6f;
            basicStupidBlueEffect.CommitChanges();
        }

        public override void OnDeath()
        {
            base.OnDeath();
        }
    }


    //====================================MINI PEEPE====================================
    public class MiniPeepe : PeepeTheVicious
    {
        /// <summary>
        /// Passed to the base constructor as speed, cone width, cone length and difficulty.
        /// </summary>
        private const float MiniSpeed = 0.006f;
        private const float AngleWidth = 3.5f;
        private const float ConeSize = 7;
        private const float Difficulty = 0;

        /// <summary>
        /// Lifetime copied from baseTimeAlive in the constructor; later changes to baseTimeAlive do
        /// not affect existing minis.
        /// </summary>
        private TimeSpan timeAlive;
        public TimeSpan baseTimeAlive = new TimeSpan(0, 0, 7);
        private TimeSpan timeSinceAlive;

        /// <summary>
        /// Marks a pooled mini as active; inactive ones are skipped by Update and Draw and can be
        /// handed out again.
        /// </summary>
        public bool IsInWorld;

        /// <summary>
        /// Pool filled by InitializeAllMiniPeepe, which must run before any create, update or draw
        /// call.
        /// </summary>
        private static List<MiniPeepe> allMini;

        private MiniPeepe(Peldaro in_game, Vector3 in_pos) :
            base(in_game, in_pos,
                    MiniSpeed, AngleWidth, ConeSize, Difficulty)
        {
            timeAlive = baseTimeAlive;
            timeSinceAlive = TimeSpan.Zero;

            AngularSpeed = 0.05f;

            // The base constructor created a PeepeAI, which is disposed before being replaced.
            AI.Dispose();
            AI = new MiniPeepeAI(this);
        }

        public static void InitializeAllMiniPeepe(Peldaro in_game, int nbToInit)
        {
            // Replaces any previous pool; every mini starts inactive at the origin.
            allMini = new List<MiniPeepe>();
            for (int i = 0; i < nbToInit; i++)
            {
                allMini.Add(new MiniPeepe(in_game, Vector3.Zero));
            }
        }

        public static bool CreateNewMiniPeepeAt(Vector3 position)
        {
            bool bMiniCreationSucceded = false;

            //Get a non used mini peep and set its position
            foreach (MiniPeepe current in allMini)
            {
                if (!current.IsInWorld)
                {
                    current.SetInWorld(position);
                    bMiniCreationSucceded = true;
                    break;
                }
            }

            return bMiniCreationSucceded;
        }

        public static void UpdateAllMiniPeepe(GameTime elapsedTime)
        {
            foreach (MiniPeepe current in allMini)
            {
                current.Update(elapsedTime);
            }
        }

        public static void DrawAllMiniPeepe()
        {
            foreach (MiniPeepe current in allMini)
            {
                current.Draw();
            }
        }



        /// <summary>
        /// Reactivates a pooled mini: it moves it, restarts its lifetime and resets its AI, which
        /// the constructor made a MiniPeepeAI.
        /// </summary>
        private void SetInWorld(Vector3 position)
        {
            Position = position;
            IsInWorld = true;

            timeSinceAlive = TimeSpan.Zero;
            ((MiniPeepeAI)AI).Reset();
        }

        /// <summary>
        /// Once the lifetime is strictly exceeded the mini deactivates, but it still runs this last
        /// base update; inactive minis return false without updating. Minis leave bSpawnMiniPeepe
        /// false, so their base update never spawns more minis.
        /// </summary>
        public override bool Update(GameTime elapsedTime)
        {
            if (IsInWorld)
            {
                timeSinceAlive += elapsedTime.ElapsedGameTime;
                if (timeSinceAlive.CompareTo(timeAlive) > 0)
                {
                    IsInWorld = false;
                }

                return base.Update(elapsedTime);
            }

            return false;
        }

        public override void Draw()
        {
            if (IsInWorld)
            {
                base.Draw();
            }
        }
    }
}
