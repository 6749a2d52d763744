/*
 * Represents a cell holding a rynth explosion that a player frees by circling it: each Update
 * measures every contestant's ship against a bubble of radius distToFree around the cell, and
 * accumulates the angle the ship sweeps around the centre while it stays inside. Tracking state
 * lives on the Contestant (IsShipInDistance, cellCloseTo, the last relative direction, the swept
 * angle and the winding direction), so a ship is tracked by one cell at a time. Once the sweep
 * passes AngleToSaveRynth the rynth is freed, the cell is marked dead and every contestant
 * tracking it is released. Visually the cell is three translucent nested columns above the rynth,
 * drawn with one BasicEffect shared by all cells.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Peldaro.Tools;
using Peldaro.Procedural_Graphics;
using Peldaro.Gameplay;
using Peldaro.Environment;
using Peldaro.Gameplay.Rynth;

namespace Peldaro.Environment
{
    public class RynthCell : GameplayObject2D
    {
        /// <summary>
        /// Radius of the bubble around the cell centre inside which a ship's circling counts.
        /// </summary>
        public const float distToFree = 5.0f;
        public RynthExplosion basicRynth;

        /// <summary>
        /// Set by the first cell constructed, so the shared CellEffect is created only once.
        /// </summary>
        static bool isInit = false;
        static public BasicEffect CellEffect;
        Cube myColumn;

        Cube myColumn2;
        Cube myColumn3;

        /// <summary>
        /// Column widths grow from inner to outer; all three share the height sizeZ.
        /// </summary>
        float sizeBaseColumn = 0.85f;
        float sizeSecondCol = 1.25f;
        float sizeThirdCol = 1.6f;
        float sizeZ = 25.0f;
        float alphaBase = 0.0f;
        /// <summary>
        /// These alphas are cast to byte, which truncates: 76.5 becomes 76 and 38.25 becomes 38 out
        /// of 255.
        /// </summary>
        float alphaCol1 = 76.5f;
        float alphaCol2 = 38.25f;
        float alphaCol3 = 38.25f;

        float OldLife;

        /// <summary>
        /// Swept angle in radians needed to free the rynth, 1.6π or 288 degrees, so a lap need not
        /// be fully closed.
        /// </summary>
        public float AngleToSaveRynth = 5.0265484f;

        #region Infos Ship RYNTH
        /// <summary>
        /// Scratch values overwritten for each contestant in Update.
        /// </summary>
        Vector3 shipPos;
        float distCellToShip;        
        #endregion Infos Ship RYNTH

        /// <summary>
        /// Offsets the cell by half a unit on every axis from the rynth position and gives it a 2×2
        /// footprint.
        /// </summary>
        public RynthCell(Peldaro in_game, RynthExplosion in_rynth)
            : base(in_game, in_rynth.GetPosition() - 0.5f * Vector3.One, 2f*Vector2.One)
        {

            if (!isInit)
            {
                isInit = true;
                // Load the shader
                initEffect(in_game.graphics);
            }

            basicRynth = in_rynth;

            alphaBase = 0f;
            alphaCol1 = 76.5f;
            alphaCol2 = 38.25f;
            alphaCol3 = 38.25f;

            // Build first Column
            myColumn = new Cube(Cube.CubeAlignMode.CenteredFace);
            myColumn.Load(Game.graphics.GraphicsDevice);
            myColumn.SetSize(sizeBaseColumn, sizeBaseColumn, sizeZ);
            myColumn.Color = new Color(
                (byte)255,
                (byte)255,
                (byte)255,
                (byte)alphaCol1);
            // Each column is placed sizeZ above the rynth centre along Z and rotated by π; its
            // reversed tip colour has alpha 0.
            myColumn.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
            myColumn.SetRotation(MathHelper.Pi, 0.0f, 0.0f);
            myColumn.PointyReversedColor = new Color(
                (byte)255,
                (byte)255,
                (byte)255,
                (byte)alphaBase);

            // Build second Column

            myColumn2 = new Cube(Cube.CubeAlignMode.CenteredFace);
            myColumn2.Load(Game.graphics.GraphicsDevice);
            myColumn2.SetSize(sizeSecondCol, sizeSecondCol, sizeZ);
            myColumn2.Color = new Color(
                (byte)255,
                (byte)255,
                (byte)255,
                (byte)alphaCol2);
            myColumn2.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
            myColumn2.SetRotation(MathHelper.Pi, 0.0f, 0.0f);
            myColumn2.PointyReversedColor = new Color(
                (byte)255,
                (byte)255,
                (byte)255,
                (byte)alphaBase);

            // Build third Column

            myColumn3 = new Cube(Cube.CubeAlignMode.CenteredFace);
            myColumn3.Load(Game.graphics.GraphicsDevice);
            myColumn3.SetSize(sizeThirdCol, sizeThirdCol, sizeZ);
            myColumn3.Color = new Color(
                (byte)255,
                (byte)255,
                (byte)255,
                (byte)alphaCol3);
            myColumn3.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
            myColumn3.SetRotation(MathHelper.Pi, 0.0f, 0.0f);
            myColumn3.PointyReversedColor = new Color(
                (byte)255,
                (byte)255,
                (byte)255,
                (byte)alphaBase);

            // One physics body with the cell's own position and size.
            myPhysics = new List<PhysicObject2D>();

            PhysicObject2D monPhysicObject = new PhysicObject2D(Game, GetPosition(), GetSize(), this);
            myPhysics.Add(monPhysicObject);

            OldLife = Life;            
        }

        /// <summary>
        /// Queues the cell with BlendManager so it is drawn with the translucent objects.
        /// </summary>
        public void addToBlendDrawingList()
        {
            BlendManager.Get().addRynthCellToBlendQueue(this);
        }

        public override bool Update(GameTime elapsedTime)
        {
            // Freed cells skip tracking and only keep their columns over the rynth.
            if (!bIsDead)
            {
                foreach (Contestant contestant in Game.myWorld)
                {
                    shipPos = contestant.mySpaceShip.GetCenter();
                    distCellToShip = (shipPos - GetCenter()).Length();

                    // Ship centre within distToFree of the cell centre means inside the bubble. On
                    // leaving, only IsShipInDistance is cleared; cellCloseTo and the angle stay,
                    // but re-entry passes through the first-entry branch and restarts the sweep
                    // from zero.
                    if (distCellToShip <= distToFree)
                    {
                        // Sommes dans la bulle
                        if (!contestant.IsShipInDistance)
                        {
                            // Premiere entrée dans la bulle
                            contestant.AngleDoneByShipForRynth = 0;
                            // Only a ship not already inside some cell's bubble is claimed here,
                            // so a ship in two overlapping bubbles stays with the cell that
                            // claimed it first; the sweep starts from zero.
                            contestant.IsShipInDistance = true;
                            contestant.lastShipPositionRelativeNormalized = shipPos - GetCenter();
                            contestant.lastShipPositionRelativeNormalized.Normalize();
                            contestant.stateSaving = Contestant.StateSaving.Initing;
                            contestant.cellCloseTo = this;
                        }
                        else if (contestant.cellCloseTo == this
                            && contestant.AngleDoneByShipForRynth > AngleToSaveRynth)
                        {
                            // Nous venons de finir un tour complet
                            basicRynth.Free(contestant, elapsedTime);
                            // The threshold test runs before this Update's step is added, so
                            // freeing happens on the Update after the sweep first exceeds it,
                            // provided the ship is still inside.
                            bIsDead = true;
                            // Every ship tracking this cell lets go of it, so each can start
                            // freeing another cell.
                            foreach (Contestant other in Game.myWorld)
                            {
                                if (other.cellCloseTo == this)
                                {
                                    other.IsShipInDistance = false;
                                    other.cellCloseTo = null;
                                }
                            }
                            // Leaving the loop skips the remaining contestants; the cell is dead
                            // from here on.
                            break;
                        }
                        else if (contestant.cellCloseTo == this)
                        {
                            // On est toujours la
                            Vector3 relativeShipPosition = shipPos - GetCenter();
                            relativeShipPosition.Normalize();

                            // Identical directions add no angle and are skipped. The dot product
                            // is clamped, as rounding can take it past 1 or -1 where Acos gives NaN.
                            if (relativeShipPosition != contestant.lastShipPositionRelativeNormalized)
                            {
                                // Step angle between the last and current direction; e.g. a dot
                                // product of 0.995 gives about 0.1 rad.
                                float angle = (float)Math.Acos(Math.Max(-1f, Math.Min(1f, Vector3.Dot(contestant.lastShipPositionRelativeNormalized, relativeShipPosition))));

                                Vector3 cross = Vector3.Cross(contestant.lastShipPositionRelativeNormalized, relativeShipPosition);

                                bool bIsTrigo = true;
                                // A positive Z in the cross product classes the step as
                                // non-trigonometric; zero or negative counts as trigonometric.
                                if (cross.Z > 0)
                                {
                                    bIsTrigo = false;
                                }
                                // The first step fixes the winding direction; any later step
                                // against it resets the sweep to zero and switches direction, so
                                // only continuous circling one way frees the rynth.
                                if (contestant.stateSaving == Contestant.StateSaving.Initing)
                                {
                                    if (bIsTrigo)
                                    {
                                        contestant.stateSaving = Contestant.StateSaving.SavingTrigonometric;
                                    }
                                    else
                                    {
                                        contestant.stateSaving = Contestant.StateSaving.SavingNonTrigonometric;
                                    }
                                }
                                else if (contestant.stateSaving == Contestant.StateSaving.SavingTrigonometric)
                                {
                                    if (!bIsTrigo)
                                    {
                                        // Reset Availble Angle
                                        contestant.stateSaving = Contestant.StateSaving.SavingNonTrigonometric;
                                        contestant.AngleDoneByShipForRynth = 0.0f;
                                    }
                                }
                                else if (contestant.stateSaving == Contestant.StateSaving.SavingNonTrigonometric)
                                {
                                    if (bIsTrigo)
                                    {
                                        // Reset Available Angle
                                        contestant.stateSaving = Contestant.StateSaving.SavingTrigonometric;
                                        contestant.AngleDoneByShipForRynth = 0.0f;
                                    }
                                }
                                // The current step counts even right after a reset; e.g. 51 steps
                                // of 0.1 rad one way reach 5.1 and pass the 5.03 threshold.
                                contestant.AngleDoneByShipForRynth += angle;
                                contestant.lastShipPositionRelativeNormalized = relativeShipPosition;
                            }
                        }
                    }
                    else if (contestant.IsShipInDistance)
                    {
                        // Apparemment on est sorti
                        if (contestant.cellCloseTo == this)
                        {
                            // On est sorti.
                            contestant.IsShipInDistance = false;
                        }
                    }
                }
            }

            // A freed cell keeps its columns over the rynth centre on every Update.
            if (bIsDead)
            {
                myColumn.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
                myColumn2.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
                myColumn3.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
            }

            // base.Update runs for dead and live cells alike.
            return base.Update(elapsedTime);

        }

        /// <summary>
        /// Replaces the RGB of all three columns while keeping each column's own alpha and a fully
        /// transparent reversed tip.
        /// </summary>
        public void SetColor(Color in_NewColor)
        {
            myColumn.Color = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B,
                (byte)alphaCol1);
            myColumn.PointyReversedColor = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B,
                (byte)alphaBase);

            myColumn2.Color = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B,
                (byte)alphaCol2);
            myColumn2.PointyReversedColor = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B,
                (byte)alphaBase);

            myColumn3.Color = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B,
                (byte)alphaCol3);
            myColumn3.PointyReversedColor = new Color(
                in_NewColor.R,
                in_NewColor.G,
                in_NewColor.B,
                (byte)alphaBase);
        }

        /// <summary>
        /// Columns follow the rynth centre, not newPos, so moving the cell alone leaves them above
        /// the rynth.
        /// </summary>
        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);
            myColumn.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
            myColumn2.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
            myColumn3.SetPosition(basicRynth.GetCenter() + sizeZ * Vector3.UnitZ);
        }

        ~RynthCell()
        {
            // The finalizer passes false, so the columns are disposed only through an explicit
            // Dispose call.
            Dispose(false);
        }

        public override void Dispose()
        {
            Dispose(true);
            // Explicit disposal has already released everything, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                myColumn.Dispose();
                myColumn2.Dispose();
                myColumn3.Dispose();
            }
        }

        public override void Draw()
        {
            base.Draw();


            // Nothing is drawn until the shared effect exists.
            if (CellEffect != null)
            {
                // Set our effect parameters
                CellEffect.View = Camera.Get().LookAtMatrix;
                CellEffect.Projection = Camera.Get().ProjectionMatrix;

                // Blending on and depth buffer off while the translucent columns draw; afterwards
                // both are set to blending off and depth on, whatever they were before Draw.
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;

                // Only the first column's transformation is set as World, and the same effect
                // state renders all three columns in each pass.
                CellEffect.World = myColumn.Transformation;
                // Start shading
                CellEffect.Begin();

                foreach (EffectPass pass in CellEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    // Render
                    myColumn.Render();
                    myColumn2.Render();
                    myColumn3.Render();

                    pass.End();
                }

                // Finish shading
                CellEffect.End();

                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            }
        }

        /// <summary>
        /// Builds the shared effect: default lighting, then white diffuse light 0 with black
        /// specular, light 1 enabled and an overall alpha of 0.3; CommitChanges applies these
        /// before first use.
        /// </summary>
        private static void initEffect(GraphicsDeviceManager in_graphics)
        {
            // Load the shader
            CellEffect = new BasicEffect(in_graphics.GraphicsDevice, null);

            CellEffect.EnableDefaultLighting();

            CellEffect.LightingEnabled = true;
            CellEffect.DiffuseColor = Color.White.ToVector3();
            CellEffect.SpecularColor = Color.White.ToVector3();
            CellEffect.SpecularPower = 1.0f;

            // Light 0
            CellEffect.DirectionalLight0.Enabled = true;
            CellEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
            CellEffect.DirectionalLight0.SpecularColor = Color.Black.ToVector3();

            CellEffect.DirectionalLight1.Enabled = true;
            CellEffect.Alpha = 0.3f;

            CellEffect.CommitChanges();
        }

    }
}
