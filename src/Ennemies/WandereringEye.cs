/*
 * Defines a pooled enemy with three view cones: the one inherited from its base plus two more
 * rotated ±120° about Z. Each extra cone is both a triangle in the plane used to damage ships and
 * a translucent cube for display. InitializeAllWandereringEye builds a fixed pool, which must
 * exist before any other static call. CreateNewWandererAt reuses the first instance not in the
 * world, and OnDeath returns it to the pool. Each Update grows the cones toward their targets,
 * rebuilds the triangle corners from the current orientation, damages ships inside them and
 * handles bonus pickups. Shockwaves are tested against the eye center and each cone's centroid.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Gameplay;
using Peldaro.Procedural_Graphics;
using Peldaro.AI;
using Peldaro.Tools;

namespace Peldaro.Ennemies
{
    /// <summary>
    /// The constructor is private, so instances come only from the pool. An eye with IsInWorld
    /// false skips update, both draws and shockwave damage.
    /// </summary>
    public class WandereringEye : PeepeTheVicious
    {
        #region Attributes
        //Default values
        public bool IsInWorld = false;
        /// <summary>
        /// Null until InitializeAllWandereringEye runs, so the other static methods throw before
        /// then.
        /// </summary>
        public static List<WandereringEye> allWanderer;

        private const float MiniSpeed = 0.006f;
        private Vector2 physicSizeBase = new Vector2(0.7f,0.7f);
        /// <summary>
        /// Starting and reset target for viewAngle, the full width at the cone's far end; each side
        /// gets half.
        /// </summary>
        private const float AngleWidth = 2;
        /// <summary>
        /// Starting and reset target for viewDistance, the cone's length along its axis.
        /// </summary>
        private const float ConeSize = 3.5f;
        private const float Difficulty = 0;

        //View cone composed of two cubes
        private Cube viewCone2, viewCone3;

        //Points for local viewCone rectification
        public Vector2 coneLeft2, coneRight2;
        /// <summary>
        /// Offset from coneCenter to the middle of the second cone's far edge.
        /// </summary>
        private Vector2 pointingTo2;
        public Vector2 coneLeft3, coneRight3;
        private Vector2 pointingTo3;

        //Orientation for local viewCone rectification
        private Vector3 Orientation2, Orientation3; // 2 - 3
        /// <summary>
        /// Fixed rotations of 2π/3 (120°) each way about Z; together with the base cone they split
        /// the circle into three equal parts.
        /// </summary>
        private Quaternion rot2, rot3;

        //Speed increases
        private const float speedIncreaseConeSize = 1.32f,
                        speedIncreaseViewAngle = 1.32f,
                        speedIncreaseAngularSpeed = 0.83f,
                        speedIncreaseSpeed = 0.9f;

        //Virtual distance between wanderer and sockwave center
        float distWandererToShockwave;

        //These attributes are used to check if stats must increase when a bonus is picked up
        private float wantedConeSize;
        /// <summary>
        /// These two are targets; viewDistance and viewAngle move toward them in Update, so a
        /// pickup widens the cones gradually.
        /// </summary>
        private float wantedViewAngle;

        /// <summary>
        /// Starts the visible cones at zero length and width so they grow in, builds both cubes,
        /// swaps the base AI for WandereringEyeAI and leaves the eye out of the world.
        /// </summary>
        private WandereringEye(Peldaro in_game, Vector3 in_pos)
            :base(in_game, in_pos, MiniSpeed, AngleWidth, ConeSize, Difficulty)
        {
            wantedConeSize = ConeSize;
            wantedViewAngle = AngleWidth;

            viewDistance = 0;
            viewAngle = 0;

            rot2 = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)(Math.PI * 2 / 3));
            rot3 = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -(float)(Math.PI * 2 / 3));

            Vector3.Transform(ref this.Orientation, ref rot2, out Orientation2);
            Vector3.Transform(ref this.Orientation, ref rot3, out Orientation3);

            viewCone2 = new Cube(Cube.CubeAlignMode.CenteredFaceAndPointyInversed);
            // Body alpha is 200 and pointy-end alpha is 20, both used with the alpha blending that
            // Draw enables.
            viewCone2.Color = new Color(0, 0, 0, 200);
            Color pointyColor = new Color(0, 0, 0, 20);
            viewCone2.Load(Game.graphics.GraphicsDevice);
            // UpdateCone at the end of the constructor overwrites this size with viewAngle and
            // viewDistance, which are 0 here.
            viewCone2.SetSize(AngleWidth, 0.1f, ConeSize);
            viewCone2.PointyColor = pointyColor;

            viewCone3 = new Cube(Cube.CubeAlignMode.CenteredFaceAndPointyInversed);
            viewCone3.Color = new Color(0, 0, 0, 200);
            viewCone3.Load(Game.graphics.GraphicsDevice);
            viewCone3.SetSize(AngleWidth, 0.1f, ConeSize);
            viewCone3.PointyColor = pointyColor;

            #region Initialize cone coordinates
            // Same corner construction as in Update, run once with the starting values; Update
            // rebuilds the corners every frame.
            pointingTo2.X = viewDistance * Orientation2.X;
            pointingTo2.Y = viewDistance * Orientation2.Y;
            pointingTo3.X = viewDistance * Orientation3.X;
            pointingTo3.Y = viewDistance * Orientation3.Y;

            coneLeft2.X = -pointingTo2.Y;
            coneLeft2.Y = pointingTo2.X;
            coneLeft2.Normalize();
            coneLeft2 = coneLeft2 * viewAngle / 2.0f;

            coneLeft3.X = -pointingTo3.Y;
            coneLeft3.Y = pointingTo3.X;
            coneLeft3.Normalize();
            coneLeft3 = coneLeft3 * viewAngle / 2.0f;

            coneRight2.X = pointingTo2.Y;
            coneRight2.Y = -pointingTo2.X;
            coneRight2.Normalize();
            coneRight2 = coneRight2 * viewAngle / 2.0f;

            coneRight3.X = pointingTo3.Y;
            coneRight3.Y = -pointingTo3.X;
            coneRight3.Normalize();
            coneRight3 = coneRight3 * viewAngle / 2.0f;

            coneLeft2 = coneCenter + pointingTo2 + coneLeft2;
            coneRight2 = coneCenter + pointingTo2 + coneRight2;
            coneLeft3 = coneCenter + pointingTo3 + coneLeft3;
            coneRight3 = coneCenter + pointingTo3 + coneRight3;
            #endregion

            AngularSpeed = 0.05f;

            // The AI from the base constructor is disposed and replaced, so AI.Reset in SetInWorld
            // and the cast in OnCollision reach WandereringEyeAI.
            this.AI.Dispose();
            IsInWorld = false;
            this.AI = new WandereringEyeAI(this);

            UpdateCone();

            myPhysics[0].SetSize(physicSizeBase);

            // OnCollision takes Power / 5 per bullet, so a bullet of Power 25 removes all five
            // life points.
            MaxLife = 5;
            Life = MaxLife;
            DamagePerTickToShip = 7;
        }

        /// <summary>
        /// Places every eye at the origin. Calling it again replaces the list and drops the earlier
        /// eyes, whatever their state.
        /// </summary>
        public static void InitializeAllWandereringEye(Peldaro in_game, int nbToInit)
        {
            allWanderer = new List<WandereringEye>();

            for (int i = 0; i < nbToInit; i++)
            {
                allWanderer.Add(new WandereringEye(in_game, new Vector3(0,0,0)));
            }
        }

        public static void RemoveAllWandererFromWorld()
        {
            foreach (WandereringEye wanderer in allWanderer)
            {
                wanderer.IsInWorld = false;
            }
        }

        /// <summary>
        /// Returns false without creating anything when all nbToInit eyes are already in the world.
        /// </summary>
        public static bool CreateNewWandererAt(Vector3 position)
        {
            foreach (WandereringEye wanderer in allWanderer)
            {
                if (!wanderer.IsInWorld)
                {
                    wanderer.SetInWorld(position);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Visits the whole pool; eyes out of the world return at once in Update and Draw, so no
        /// filtering is needed here.
        /// </summary>
        public static void UpdateAllWanderer(GameTime elapsedTime)
        {
            foreach (WandereringEye wanderer in allWanderer)
            {
                wanderer.Update(elapsedTime);
            }
        }

        public static void DrawAllWanderer()
        {
            foreach (WandereringEye wanderer in allWanderer)
            {
                wanderer.Draw();
            }
        }

        public static void DrawDebugAllWanderingEye()
        {
            foreach (WandereringEye wanderer in allWanderer)
            {
                wanderer.DrawDebug();
            }
        }

        /// <summary>
        /// Each eye in the world can take up to four hits of 100 from one shockwave; see
        /// DoShockwaveDamage.
        /// </summary>
        public static void ApplyShockwaveDamage(Shockwave shock)
        {
            foreach (WandereringEye wanderer in allWanderer)
            {
                if (wanderer.IsInWorld)
                {
                    wanderer.DoShockwaveDamage(shock);
                }
            }
        }

        /// <summary>
        /// Counts eyes currently in the world, not the pool size.
        /// </summary>
        public static int Count()
        {
            int count = 0;
            foreach (WandereringEye wanderer in allWanderer)
            {
                if (wanderer.IsInWorld)
                {
                    count++;
                }
            }

            return count;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Prepares a pooled eye for reuse: it restores life, speed and angular speed, discards
        /// bonus growth by resetting the cone targets, and zeroes the visible cone so it grows in
        /// again.
        /// </summary>
        void SetInWorld(Vector3 position)
        {
            Position = position;
            IsInWorld = true;
            bIsDead = false;
            Life = MaxLife;

            wantedConeSize = ConeSize;
            wantedViewAngle = AngleWidth;

            viewDistance = 0;
            viewAngle = 0;

            Speed = baseSpeed;
            AngularSpeed = 0.05f;

            this.AI.Reset();

            UpdateCone();
        }

        /// <summary>
        /// Returns false and does nothing while out of the world; otherwise it returns true after
        /// all steps below.
        /// </summary>
        public override bool Update(GameTime elapsedTime)
        {
            if (IsInWorld)
            {
                base.Update(elapsedTime);

                // Moves the visible length and width toward their targets through MathTool's Lerp,
                // so after a spawn or pickup the cones grow over several frames instead of
                // jumping.
                viewDistance = MathTool.Get().Lerp(viewDistance, wantedConeSize, 0.05f, 0.001f);
                viewAngle = MathTool.Get().Lerp(viewAngle, wantedViewAngle, 0.05f, 0.001f);
                
                UpdateCone();

                #region Update beginning and ending points of the cone
                // Recomputed every frame because Orientation changes as the AI turns, and the hit
                // triangles must follow the drawn cones.
                Vector3.Transform(ref Orientation, ref rot2, out Orientation2);
                Vector3.Transform(ref Orientation, ref rot3, out Orientation3);

                pointingTo2.X = viewDistance * Orientation2.X;
                pointingTo2.Y = viewDistance * Orientation2.Y;
                pointingTo3.X = viewDistance * Orientation3.X;
                pointingTo3.Y = viewDistance * Orientation3.Y;

                // (-y, x) is the axis turned 90° counterclockwise and (y, -x) clockwise; each is
                // normalized and scaled to half of viewAngle. Example: axis (1, 0), viewDistance
                // 3.5, viewAngle 2 gives pointingTo (3.5, 0), offsets (0, 1) and (0, -1), and
                // corners coneCenter + (3.5, 1) and coneCenter + (3.5, -1).
                coneLeft2.X = -pointingTo2.Y;
                coneLeft2.Y = pointingTo2.X;
                coneLeft2.Normalize();
                coneLeft2 = coneLeft2 * viewAngle / 2.0f;

                coneLeft3.X = -pointingTo3.Y;
                coneLeft3.Y = pointingTo3.X;
                coneLeft3.Normalize();
                coneLeft3 = coneLeft3 * viewAngle / 2.0f;

                coneRight2.X = pointingTo2.Y;
                coneRight2.Y = -pointingTo2.X;
                coneRight2.Normalize();
                coneRight2 = coneRight2 * viewAngle / 2.0f;

                coneRight3.X = pointingTo3.Y;
                coneRight3.Y = -pointingTo3.X;
                coneRight3.Normalize();
                coneRight3 = coneRight3 * viewAngle / 2.0f;

                // Corners become absolute only here, so each triangle is coneCenter plus its left
                // and right corner.
                coneLeft2 = coneCenter + pointingTo2 + coneLeft2;
                coneRight2 = coneCenter + pointingTo2 + coneRight2;
                coneLeft3 = coneCenter + pointingTo3 + coneLeft3;
                coneRight3 = coneCenter + pointingTo3 + coneRight3;
                #endregion

                #region Hit player 
                Vector2 playerPosition;
                // Only X and Y of the ship center are tested. Each triangle containing it applies
                // DamagePerTickToShip once per Update call, so a ship in both takes 14, and damage
                // grows with the update rate.
                foreach (Contestant currentContestant in Game.myWorld)
                {
                    playerPosition = new Vector2(currentContestant.mySpaceShip.GetCenter().X, currentContestant.mySpaceShip.GetCenter().Y);
                    if (MathTool.Get().IsInsideTriangle(playerPosition, coneCenter,coneLeft2,coneRight2))
                    {
                        currentContestant.mySpaceShip.ApplyDamage(DamagePerTickToShip);
                    }

                    if (MathTool.Get().IsInsideTriangle(playerPosition, coneCenter, coneLeft3, coneRight3))
                    {
                        currentContestant.mySpaceShip.ApplyDamage(DamagePerTickToShip);
                    }
                }
                #endregion

                #region Collision handling
                foreach (ShadowBonus b in Game.myWorld.myLevel.allBonus)
                {
                    // Both sides get OnCollision: the bonus handles its own effect, and this eye
                    // raises its cone targets and slows down.
                    if (myPhysics[0].Collide(b))
                    {
                        b.OnCollision(this);
                        this.OnCollision(b);
                    }
                }
                #endregion

                return true;
            }
            return false;
        }

        public override void Draw()
        {
            if (IsInWorld)
            {
                base.Draw();

                // If the shared effect is not loaded, the extra cones are skipped and only
                // base.Draw output appears.
                if (PeepeTheVicious.basicStupidBlueEffect != null)
                {
                    PeepeTheVicious.basicStupidBlueEffect.World = viewCone2.Transformation;
                    PeepeTheVicious.basicStupidBlueEffect.View = Camera.Get().LookAtMatrix;
                    PeepeTheVicious.basicStupidBlueEffect.Projection = Camera.Get().ProjectionMatrix;

                    // Blending on and depth writes off let the translucent cones show what lies
                    // behind without hiding later geometry; both settings are restored after the
                    // second cone.
                    Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                    Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                    PeepeTheVicious.basicStupidBlueEffect.Begin();
                    foreach (EffectPass pass in PeepeTheVicious.basicStupidBlueEffect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        viewCone2.Render();
                        pass.End();
                    }
                    PeepeTheVicious.basicStupidBlueEffect.End();

                    // Only World changes for the second cone; the View and Projection set above
                    // still apply.
                    PeepeTheVicious.basicStupidBlueEffect.World = viewCone3.Transformation;
                    PeepeTheVicious.basicStupidBlueEffect.Begin();
                    foreach (EffectPass pass in PeepeTheVicious.basicStupidBlueEffect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        viewCone3.Render();
                        pass.End();
                    }
                    PeepeTheVicious.basicStupidBlueEffect.End();

                    Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                    Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                }
            }
        }

        public override void DrawDebug()
        {
            // As in Draw, pooled eyes out of the world draw nothing.
            if (!IsInWorld)
                return;
            base.DrawDebug();

            // Each LineList pair is one edge, so three pairs outline a triangle: center to left,
            // left to right, right back to center.
            PeepeTheVicious.debugBatch.Begin(PrimitiveType.LineList);
            PeepeTheVicious.debugBatch.AddVertex(coneCenter, Color.Green);
            PeepeTheVicious.debugBatch.AddVertex(coneLeft2, Color.Green);

            PeepeTheVicious.debugBatch.AddVertex(coneLeft2, Color.Green);
            PeepeTheVicious.debugBatch.AddVertex(coneRight2, Color.Green);

            PeepeTheVicious.debugBatch.AddVertex(coneRight2, Color.Green);
            PeepeTheVicious.debugBatch.AddVertex(coneCenter, Color.Green);
            PeepeTheVicious.debugBatch.End();

            PeepeTheVicious.debugBatch.Begin(PrimitiveType.LineList);
            PeepeTheVicious.debugBatch.AddVertex(coneCenter, Color.Green);
            PeepeTheVicious.debugBatch.AddVertex(coneLeft3, Color.Green);

            PeepeTheVicious.debugBatch.AddVertex(coneLeft3, Color.Green);
            PeepeTheVicious.debugBatch.AddVertex(coneRight3, Color.Green);

            PeepeTheVicious.debugBatch.AddVertex(coneRight3, Color.Green);
            PeepeTheVicious.debugBatch.AddVertex(coneCenter, Color.Green);
            PeepeTheVicious.debugBatch.End();
        }

        public override void OnCollision(GameplayObject2D otherObj)
        {
            // A bullet of Power 10 removes 2 life.
            if (otherObj is BasicBullet)
            {
                Life -= ((BasicBullet)otherObj).Power / 5;
            }
            else if (otherObj is ShadowBonus)
            {
                // Pickups scale the targets, not the current values: one bonus raises the length
                // target from 3.5 to 4.62 and the width target from 2 to 2.64. The factors 0.83
                // and 0.9 are below 1, so each pickup also lowers rotation speed and speed.
                wantedConeSize *= speedIncreaseConeSize;
                wantedViewAngle *= speedIncreaseViewAngle;
                ((WandereringEyeAI)this.AI).RotationSpeedPerSec *= speedIncreaseAngularSpeed;
                this.Speed *= speedIncreaseSpeed;
            }
        }

        public override void OnDeath()
        {
            base.OnDeath();
            // Clearing IsInWorld returns the eye to the pool for CreateNewWandererAt.
            this.IsInWorld = false;

            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().PlayDeathEye();
            }
            Game.myWorld.myLevel.OnEnnemyDead(this);
        }

        public override void SetRotation(float rotX, float rotY, float rotZ)
        {
            base.SetRotation(rotX, rotY, rotZ);

            // Offsets of ±2π/3 match rot2 and rot3, so each drawn cube lies along the same axis as
            // its hit triangle. The null checks let this run before the constructor has created
            // the cubes.
            if(viewCone2 != null)
                viewCone2.SetRotation(rotX, rotY, rotZ + (float)(Math.PI * 2 / 3));
            if(viewCone3 != null)
                viewCone3.SetRotation(rotX, rotY, rotZ - (float)(Math.PI * 2 / 3));
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);

            // Both cubes sit at the eye center plus the display offset; only their rotations
            // differ.
            if (viewCone2 != null)
                viewCone2.SetPosition(GetCenter() + offsetToSeeDisplay);
            if (viewCone3 != null)
                viewCone3.SetPosition(GetCenter() + offsetToSeeDisplay);
        }

        public override void UpdateCone()
        {
            base.UpdateCone();

            // Width comes from viewAngle and depth from viewDistance, while thickness stays 0.1.
            if(viewCone2 != null)
                viewCone2.SetSize(viewAngle, 0.1f, viewDistance);
            if(viewCone3 != null)
                viewCone3.SetSize(viewAngle, 0.1f, viewDistance);
        }

        //Second version of shockwave damaging function due to the conic shape of the wanderer
        private void DoShockwaveDamage(Shockwave in_shock)
        {
            //check the eye's center
            distWandererToShockwave = (GetCenter() - in_shock.position).Length();
            // A point is hit when its distance lies within [innerRadius, outerRadius], both ends
            // included; this first check uses the full 3D distance.
            if (in_shock.innerRadius <= distWandererToShockwave
                && distWandererToShockwave <= in_shock.outerRadius)
            {
                this.ApplyDamage(100);
            }

            //Compute center of the first cone's triangle
            Vector2 eyeCenter = new Vector2(GetCenter().X, GetCenter().Y);
            Vector2 shockwaveCenter = new Vector2(in_shock.position.X, in_shock.position.Y);

            // Centroid of the base cone's triangle, using the inherited corners; center (0, 0)
            // with corners (3.5, 1) and (3.5, -1) gives about (2.33, 0). This check and the two
            // after it are 2D.
            Vector2 eyeCone1Center = (eyeCenter + coneRight + coneLeft) / 3.0f;
            distWandererToShockwave = (eyeCone1Center - shockwaveCenter).Length();
            if(in_shock.innerRadius <= distWandererToShockwave 
                && distWandererToShockwave <= in_shock.outerRadius)
            {
                // Each check applies its own 100, so a ring covering the center and all three
                // centroids hits four times.
                this.ApplyDamage(100);
            }

            //Compute center of the second cone's triangle
            Vector2 eyeCone2Center = (eyeCenter + coneRight2 + coneLeft2) / 3.0f;
            distWandererToShockwave = (eyeCone2Center - shockwaveCenter).Length();
            if (in_shock.innerRadius <= distWandererToShockwave
                && distWandererToShockwave <= in_shock.outerRadius)
            {
                this.ApplyDamage(100);
            }

            //Compute center of the third cone's triangle
            Vector2 eyeCone3Center = (eyeCenter + coneRight3 + coneLeft3) / 3.0f;
            distWandererToShockwave = (eyeCone3Center - shockwaveCenter).Length();
            if (in_shock.innerRadius <= distWandererToShockwave
                && distWandererToShockwave <= in_shock.outerRadius)
            {
                this.ApplyDamage(100);
            }
        }
        #endregion
    }
}
