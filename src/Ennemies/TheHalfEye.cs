/*
 * Builds a rotating enemy eye whose flat view cone damages any non-stealthy contestant ship inside
 * it. The constructor picks cone size, spin speed and timing from a difficulty band, creates the
 * cone mesh and a physics body, and starts at a random angle. Each Update rebuilds a 2D triangle
 * from the eye's center to the two corners of the cone tip, advances the angle, and applies damage
 * scaled by how close the ship is. Position and rotation overrides keep the cone mesh in step with
 * the eye, and Draw renders it with a shared translucent effect.
 */
using System;
using System.Collections.Generic;

//Added
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Tools;
using Peldaro.Procedural_Graphics;
using Peldaro.Gameplay;
using Peldaro.AI;
using Peldaro.GameState;
using Peldaro.Levels;


namespace Peldaro.Ennemies
{
    public class TheHalfEye : EnnemyBasic
    {

        /// <summary>
        /// Created once by the first eye through initEffect and shared by all eyes; Draw skips the
        /// cone while it is null.
        /// </summary>
        public static BasicEffect theHalfEyeEffect = null;

        public float DamagePerSecToShip = 67.5f;
        public float DamagePerTickToShadows = 0.01f;

        //Cone physics
        public enum EyeState : int
        {
            Survey = 0,
            FocusOnPlayer,
        }
        private static bool isInit = false;
        private Cube viewCone;
        private float DifficultyLevel;
        #region The Magic Number 42 return
        //Hacky hack
        public float viewAngle;
        public float viewDistance;
        public float angularSpeed;
        public float Angle;
        private float WantedAngle;
        private float AngleFrom;
        #endregion
        public Vector2 coneCenter;
        public Vector2 coneLeft;
        public Vector2 coneRight;
        Vector2 pointingTo;

        private Vector3 offsetToSeeDisplay = new Vector3(0, 0, 0.5f);

        private TimeSpan timeStateFocusPlayer = new TimeSpan(0, 0, 0, 1, 100);
        private TimeSpan timeCurrentFocus = TimeSpan.Zero;
        public TimeSpan timeFindPlayer = new TimeSpan(0, 0, 1);

        Color colorNormal = new Color(0, 0, 0, 200);
        EyeState myState = EyeState.Survey;

        public static PrimitiveBatch debugBatch;
        // Shared, so eyes built in the same tick do not roll the same time-seeded numbers.
        private static Random rand = new Random();

        public TheHalfEye(Peldaro in_game, Vector3 in_pos, Vector2 in_size, float in_difficultyLevel, float in_angularSpeed, float in_coneSize, float in_coneWidth)
            : base(in_game, in_pos, in_size)
        {
            if (!isInit)
            {
                isInit = true;
                initEffect(in_game.graphics);

            }
            // Speed holds the cone's angular speed, which Update multiplies by 20 to get radians
            // per second; width and length come from the arguments unless a difficulty band below
            // overrides them.
            this.Speed = in_angularSpeed;
            viewAngle = in_coneWidth;
            viewDistance = in_coneSize;
            // A level of exactly 0 keeps the arguments; values in (0,1] pick one of four bands,
            // and a negative level or one above 1 matches no band and also keeps the arguments.
            DifficultyLevel = in_difficultyLevel;
            //Set the difficulty of this thing! By looking the machine CoreLevel
            if (DifficultyLevel != 0)
            {
                if (0 < DifficultyLevel && DifficultyLevel < 0.25f)
                {
                    timeFindPlayer = new TimeSpan(0, 0, 2);
                    timeStateFocusPlayer = new TimeSpan(0, 0, 3);
                    this.Speed = 0.005f;
                    viewAngle = 1f; //"1"
                    viewDistance = 15f; //"15";
                    //The Damage
                    DamagePerTickToShadows *= 0.75f;
                }
                else if (0.25f <= DifficultyLevel && DifficultyLevel < 0.5f)
                {
                    timeFindPlayer = new TimeSpan(0, 0, 0, 1, 500);
                    timeStateFocusPlayer = new TimeSpan(0, 0, 2);
                    this.Speed = 0.005f;
                    viewAngle = 3f; //"3"
                    viewDistance = 12.5f; //"12.5";
                    //The Damage
                    DamagePerTickToShadows *= 0.95f;
                }
                else if (0.5f <= DifficultyLevel && DifficultyLevel < 0.75)
                {
                    timeFindPlayer = new TimeSpan(0, 0, 1);
                    timeStateFocusPlayer = new TimeSpan(0, 0, 0, 1, 100);
                    this.Speed = 0.015f;
                    viewAngle = 2f; //"2"
                    viewDistance = 17.5f; //"17.5";
                    //The Damage
                    DamagePerTickToShadows *= 0.95f;
                }
                else if (0.75f <= DifficultyLevel && DifficultyLevel <= 1f)
                {
                    // The top band, 0.75 to 1 inclusive, spins at 0.015 (0.3 rad/s), uses a cone
                    // 3.5 wide and 17.5 long, and raises the shadow damage to 1.35 times its base,
                    // 0.0135.
                    timeFindPlayer = TimeSpan.FromSeconds(1);
                    timeStateFocusPlayer = TimeSpan.FromSeconds(1.1f);
                    this.Speed = 0.015f;
                    viewAngle = 3.5f; //"3.5"
                    viewDistance = 17.5f; //"17.5";
                    //The Damage
                    DamagePerTickToShadows *= 1.35f;
                }
            }
            myState = EyeState.Survey;
            viewCone = new Cube(Cube.CubeAlignMode.CenteredFaceAndPointyInversed);
            viewCone.Load(Game.graphics.GraphicsDevice);
            viewCone.SetSize(viewAngle, 0.1f, viewDistance);
            // Alpha 0 makes the cone's tip color fully transparent, while the body keeps
            // colorNormal's alpha of 200.
            changeColor(colorNormal, 0);
            this.myPhysics = new List<PhysicObject2D>();
            PhysicObject2D phyEnnemy = new PhysicObject2D(Game, GetPosition(), GetSize(), this);
            this.myPhysics.Add(phyEnnemy);
            // The debug batch is static, so only the first eye builds it.
            if (debugBatch == null)
                debugBatch = new PrimitiveBatch(in_game.GraphicsDevice, false);

            Angle = (float)rand.NextDouble() * ((float)Math.PI) * 2.0F;
            this.SetRotation(-(float)Math.PI / 2, 0, Angle);
            //will update
            this.SetSize(this.GetSize());
            // Re-applying the current position now that the cone exists runs the override again
            // and places the cone at the eye's center.
            this.SetPosition(this.GetPosition());
            this.MaxLife = 50;
            this.Life = MaxLife;
            UpdateCone();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (viewCone != null)
                {
                    viewCone.Dispose();
                    viewCone = null;
                }
            }
        }

        public override bool Update(GameTime elapsedTime)
        {
            coneCenter.X = GetCenter().X;
            coneCenter.Y = GetCenter().Y;

            // pointingTo runs from the center to the cone tip: viewDistance long, along Angle plus
            // a quarter turn, matching the offset between heading and model rotation.
            pointingTo.X = viewDistance * (float)Math.Cos(Angle + Math.PI / 2);
            pointingTo.Y = viewDistance * (float)Math.Sin(Angle + Math.PI / 2);
            // Rotating pointingTo by ±90° and scaling to half of viewAngle gives the tip's two
            // corners, so viewAngle is the tip width, not an angle: at Angle 0, with length 17.5
            // and width 3.5, the corners are center+(−1.75,17.5) and center+(1.75,17.5).
            coneLeft.X = -pointingTo.Y;
            coneLeft.Y = pointingTo.X;
            coneLeft.Normalize();
            coneLeft = coneLeft * viewAngle / 2;

            coneRight.X = (pointingTo.Y);
            coneRight.Y = -(pointingTo.X);
            coneRight.Normalize();
            coneRight = coneRight * viewAngle / 2;

            coneLeft = coneCenter + pointingTo + coneLeft;
            coneRight = coneCenter + pointingTo + coneRight;

            // The angle advances after the triangle is built, so this tick's damage area uses the
            // previous angle; Speed 0.015 turns 0.3 radians per real second.
            Angle = Angle + Speed * 20 * (float)elapsedTime.ElapsedRealTime.TotalSeconds;
            SetRotation(-(float)Math.PI / 2, 0, Angle);

            foreach (Contestant p in Game.myWorld)
            {
                // Stealthy contestants are neither tested nor damaged.
                if (p.isStealth == false)
                {
                    Vector2 target = new Vector2(p.mySpaceShip.GetCenter().X, p.mySpaceShip.GetCenter().Y);
                    float distanceTargetFromcenterCone = (target - coneCenter).Length();

                    float factorDependingOnDistance = 1.0f;
                    //A small bonus around the eye
                    if (distanceTargetFromcenterCone > viewDistance / 2)
                    {
                        factorDependingOnDistance = 1.0f;
                    }
                    else
                    {
                        // Inside half the view distance, damage rises linearly toward the eye:
                        // with viewDistance 17.5 the factor is 7 at the center and 1 at 8.75,
                        // meeting the flat factor of 1 used farther out.
                        factorDependingOnDistance = -12.0f / viewDistance * distanceTargetFromcenterCone + 7.0f;
                    }

                    if (MathTool.Get().IsInsideTriangle(target, coneCenter, coneLeft, coneRight))
                    {
                        // Damage is per real second: 67.5 × factor × elapsed, so over one second a
                        // ship near the tip loses 67.5 and one at the center 472.5.
                        p.mySpaceShip.ApplyDamage(DamagePerSecToShip * factorDependingOnDistance * (float)elapsedTime.ElapsedRealTime.TotalSeconds);
                    }
                }
            }

            return base.Update(elapsedTime);
        }

        public void changeColor(Color newColor, byte alphaPointy)
        {
            viewCone.Color = newColor;
            // Body and tip share RGB; only the tip takes the separate alpha.
            Color newColorPointy = new Color(newColor.R, newColor.G, newColor.B, alphaPointy);
            viewCone.PointyColor = newColorPointy;
        }

        public void addToBlendDrawingList()
        {
            BlendManager.Get().addHalfEyeToBlendQueue(this);
        }

        public override void Draw()
        {
            base.Draw();
            if (TheHalfEye.theHalfEyeEffect != null)
            {
                // The effect is shared, so World is set from this eye's cone before every render.
                TheHalfEye.theHalfEyeEffect.World = viewCone.Transformation;
                TheHalfEye.theHalfEyeEffect.View = Camera.Get().LookAtMatrix;
                TheHalfEye.theHalfEyeEffect.Projection = Camera.Get().ProjectionMatrix;
                // Blending is enabled and depth writes disabled so the translucent cone does not
                // block later draws behind it; both are then reset to fixed values, not to what
                // they were before.
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                TheHalfEye.theHalfEyeEffect.Begin();
                foreach (EffectPass pass in TheHalfEye.theHalfEyeEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    viewCone.Render();
                    pass.End();
                }
                TheHalfEye.theHalfEyeEffect.End();
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }

        }

        /// <summary>
        /// Declared with new, so it is reached only through a TheHalfEye reference; it draws the
        /// cone as well as outlining the damage triangle.
        /// </summary>
        public new void DrawDebug()
        {
            base.DrawDebug();
            Draw();

            // Three line pairs trace center→left→right→center, then points mark the center in red
            // and the position in yellow.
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

        /// <summary>
        /// Update never resizes the mesh, so after viewAngle or viewDistance changes this must be
        /// called for the drawn cone to match the damage triangle, which reads those fields every
        /// tick.
        /// </summary>
        public void UpdateCone()
        {
            viewCone.SetSize(viewAngle, 0.1f, viewDistance);
        }

        public override void OnDeath()
        {
            base.OnDeath();
            RemoveFromWorld = true;
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);
            // viewCone is null until the constructor creates it, so earlier calls move only the
            // eye.
            if (viewCone != null)
            {
                // The cone sits at the eye's center, raised 0.5 along Z by offsetToSeeDisplay.
                viewCone.SetPosition(GetCenter() + offsetToSeeDisplay);
            }
        }

        public override void SetRotation(float rotX, float rotY, float rotZ)
        {
            base.SetRotation(rotX, rotY, rotZ);
            if (viewCone != null)
            {
                // The cone copies the full rotation, so it turns with the eye.
                viewCone.SetRotation(rotX, rotY, rotZ);
            }
        }
        #region Init Effect
        private static void initEffect(GraphicsDeviceManager in_graphics)
        {
            // Lighting and the 0.8 alpha are set once here, and every eye draws its cone with
            // these settings.
            theHalfEyeEffect = new BasicEffect(in_graphics.GraphicsDevice, null);

            theHalfEyeEffect.EnableDefaultLighting();
            theHalfEyeEffect.LightingEnabled = true;
            theHalfEyeEffect.DiffuseColor = Color.White.ToVector3();
            theHalfEyeEffect.SpecularColor = Color.White.ToVector3();
            theHalfEyeEffect.SpecularPower = 1f;

            theHalfEyeEffect.DirectionalLight0.Enabled = true;
            theHalfEyeEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
            theHalfEyeEffect.DirectionalLight0.SpecularColor = Color.Black.ToVector3();

            theHalfEyeEffect.DirectionalLight1.Enabled = true;
            theHalfEyeEffect.Alpha = 0.8f;
            theHalfEyeEffect.CommitChanges();
        }
        #endregion
    }
}
