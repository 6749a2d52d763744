/*
 * Pools falling rocks, each a point that moves from a spawn point toward a landing point and
 * leaves sparkling particles behind. Each rock also has three nested translucent columns marking
 * where it lands. InitializeAllFallingRock must be called first; it builds every rock up front and
 * inactive. CreateFallingRock then reuses the first inactive one through SetInWorld, or returns
 * null if all are busy. The static update and draw passes touch only rocks in play. The first rock
 * built creates the static effect the columns are drawn with and the shared Random.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Procedural_Graphics;
using Peldaro.Particles;

namespace Peldaro.Gameplay
{
    public class FallingRock : IDisposable
    {
        public static BasicEffect basicEliteBlueEffect;
        ParticleSystem sparklingParticles;

        public Vector3 Position;
        Vector3 positionLanding;
        Vector3 Direction;
        float AngularSpeedX;
        float AngularSpeedY;
        float AngularSpeedZ;
        float curRotX;
        float curRotY;
        float curRotZ;
        float Speed;
        
        Peldaro Game;
        private static Random randomGenerator;

        /// <summary>
        /// Fall time in seconds: distance to the landing point divided by speed.
        /// </summary>
        public float timeInSecToFall;

        /// <summary>
        /// Widths of the three columns, from the innermost (most opaque) to the outermost.
        /// </summary>
        private float sizeBaseColumn = 0.85f;
        private float sizeSecondCol = 1.25f;
        private float sizeThirdCol = 1.6f;

        /// <summary>
        /// Column length, also used as the Z offset above the landing point.
        /// </summary>
        private float sizeZ = 35;
        private Cube myColumn;
        private Cube myColumn2;
        private Cube myColumn3;

        private float alphaBase;
        private float alphaCol1;
        private float alphaCol2;
        private float alphaCol3;

        private Color colorRock;

        private bool IsInWorld;

        #region All Falling rock static management

        /// <summary>
        /// Fixed-size pool; the list is null until InitializeAllFallingRock runs, and every static
        /// helper below iterates it.
        /// </summary>
        public static List<FallingRock> allFallingRock;

        /// <summary>
        /// Builds nbToInit inactive rocks with zero vectors and speed; SetInWorld recomputes their
        /// motion before any rock is updated.
        /// </summary>
        public static void InitializeAllFallingRock(Peldaro in_Game, int nbToInit)
        {
            allFallingRock = new List<FallingRock>();
            for (var i = 0; i < nbToInit; i++)
            {
                allFallingRock.Add(new FallingRock(in_Game, Vector3.Zero, Vector3.Zero, 0f, 0f, Color.White));
            }
        }

        public static void RemoveAllFallingRockFromWorld()
        {
            foreach (var rock in allFallingRock)
            {
                rock.IsInWorld = false;
            }
        }

        public static FallingRock CreateFallingRock(Vector3 spaceSpawnPosition, Vector3 landingPosition,
                                                    float angularSpeed, float speed, Color in_Color)
        {
            // Takes the first rock not in play, in list order, and returns it set up for this
            // fall.
            foreach (var rock in allFallingRock)
            {
                if (!rock.IsInWorld)
                {
                    return rock.SetInWorld(spaceSpawnPosition, landingPosition, angularSpeed, speed, in_Color);
                }
            }
            // Si on sort de la boucle sans avoir trouvé de falling rock disponible, on renvoi null
            //(J'aurais bien crée un objet qu'on peut ajouter, mais je ne sais pas gérer un constructeur du coup)
            Console.WriteLine("ERROR FALLING ROCK CREATION RETURNS NULL");
            // Callers must handle null when every pooled rock is already in play.
            return null;
        }

        /// <summary>
        /// Only rocks in play move or emit particles.
        /// </summary>
        public static void UpdateAllRocks(GameTime elapsedTime)
        {
            foreach (var rock in allFallingRock)
            {
                if (rock.IsInWorld)
                {
                    rock.Update(elapsedTime);
                }
            }
        }

        /// <summary>
        /// Only rocks in play are drawn.
        /// </summary>
        public static void DrawAllRocks()
        {
            foreach (var rock in allFallingRock)
            {
                if (rock.IsInWorld)
                {
                    rock.Draw();
                }
            }
        }

        #endregion AFR static MGMT



        //----CONSTRUCTOR-----

        FallingRock(Peldaro in_game, Vector3 spaceSpawnPosition, Vector3 landingPosition, float angularSpeed, float speed, Color in_Color)
        {
            // The first construction creates the static effect and the shared Random; later rocks
            // reuse them.
            if (!isInit)
            {
                isInit = true;
                initEffect(in_game.graphics);
                randomGenerator = new Random();
            }

            Game = in_game;
            positionLanding = landingPosition;
            Speed = speed;

            // Spawn 20 units from landing at speed 5 gives a fall time of 4 s; the pool's zero
            // inputs give 0/0, so fall time and Direction are NaN until SetInWorld runs.
            Direction = positionLanding - spaceSpawnPosition;
            colorRock = in_Color;
            //le temps pour tomber sera egal a la distance/ vitesse par definition
            timeInSecToFall = Direction.Length() / Speed;
            Direction.Normalize();
            // Each axis spins at a random fraction of angularSpeed; SetInWorld does not redraw
            // these, so they keep the values set here.
            AngularSpeedX = (float)randomGenerator.NextDouble() * angularSpeed;
            AngularSpeedY = (float)randomGenerator.NextDouble() * angularSpeed;
            AngularSpeedZ = (float)randomGenerator.NextDouble() * angularSpeed;
            curRotX = 0;
            curRotY = 0;
            curRotZ = 0;

            SetPosition(spaceSpawnPosition);

            alphaBase = 0;
            // Column alpha bytes: 255 × 0.3 = 76.5 truncates to 76 for the inner column, and half
            // of that, 38, for the other two; the pointy colour's alpha is 0.
            alphaCol1 = 255f * 0.3f;
            alphaCol2 = alphaCol1 / 2;
            alphaCol3 = alphaCol1 / 2;

            // Three cubes share one position and rotation and differ only in width, nesting them
            // around the landing point.
            myColumn = new Cube(Cube.CubeAlignMode.CenteredFace);
            myColumn.Load(Game.graphics.GraphicsDevice);
            myColumn.SetSize(sizeBaseColumn, sizeBaseColumn, sizeZ);
            myColumn.Color = new Color(colorRock.R, colorRock.G, colorRock.B, (byte)alphaCol1);
            // Placed 35 units along Z from the landing point and rotated by pi about X.
            myColumn.SetPosition(landingPosition + sizeZ * Vector3.UnitZ);
            myColumn.SetRotation(MathHelper.Pi, 0, 0);
            myColumn.PointyReversedColor = new Color((byte)0, (byte)0, (byte)0, (byte)alphaBase);

            myColumn2 = new Cube(Cube.CubeAlignMode.CenteredFace);
            myColumn2.Load(Game.graphics.GraphicsDevice);
            myColumn2.SetSize(sizeSecondCol, sizeSecondCol, sizeZ);
            myColumn2.Color = new Color(colorRock.R, colorRock.G, colorRock.B, (byte)alphaCol2);
            myColumn2.SetPosition(landingPosition + sizeZ * Vector3.UnitZ);
            myColumn2.SetRotation(MathHelper.Pi, 0, 0);
            myColumn2.PointyReversedColor = new Color((byte)0, (byte)0, (byte)0, (byte)alphaBase);

            myColumn3 = new Cube(Cube.CubeAlignMode.CenteredFace);
            myColumn3.Load(Game.graphics.GraphicsDevice);
            myColumn3.SetSize(sizeThirdCol, sizeThirdCol, sizeZ);
            myColumn3.Color = new Color(colorRock.R, colorRock.G, colorRock.B, (byte)alphaCol3);
            myColumn3.SetPosition(landingPosition + sizeZ * Vector3.UnitZ);
            myColumn3.SetRotation(MathHelper.Pi, 0, 0);
            myColumn3.PointyReversedColor = new Color((byte)0, (byte)0, (byte)0, (byte)alphaBase);

            // Replaces the black pointy colours set above with the rock's RGB, keeping alpha 0.
            SetColor(colorRock);
            IsInWorld = false;
        }

        public void RemoveFromWorld()
        {
            IsInWorld = false;
        }

        /// <summary>
        /// Reuses this pooled rock: recomputes direction and fall time, moves the columns to the
        /// new landing point, recolours them, and marks the rock in play.
        /// </summary>
        public FallingRock SetInWorld(Vector3 spaceSpawnPosition, Vector3 landingPosition, float angularSpeed, float speed, Color in_Color)
        {
            positionLanding = landingPosition;
            Speed = speed;

            Direction = positionLanding - spaceSpawnPosition;
            colorRock = in_Color;
            timeInSecToFall = Direction.Length() / Speed;
            Direction.Normalize();
            curRotX = 0f;
            curRotY = 0f;
            curRotZ = 0f;

            SetPosition(spaceSpawnPosition);
            myColumn.SetPosition(landingPosition + sizeZ * Vector3.UnitZ);
            myColumn2.SetPosition(landingPosition + sizeZ * Vector3.UnitZ);
            myColumn3.SetPosition(landingPosition + sizeZ * Vector3.UnitZ);

            SetColor(colorRock);
            IsInWorld = true;

            // Each rock creates its particle system on its first SetInWorld and registers it once;
            // later uses only recolour it.
            if (sparklingParticles == null)
            {
                sparklingParticles = new SparklingPlumeParticleSystem(Game, Game.Content, colorRock);
                Game.Components.Add(sparklingParticles);
            }
            else
            {
                ((SparklingPlumeParticleSystem)sparklingParticles).Color = colorRock;
            }
            return this;
        }

        /// <summary>
        /// Swaps in new RGB while keeping each column's alpha.
        /// </summary>
        private void SetColor(Color in_NewColor)
        {
            myColumn.Color = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B, (byte)alphaCol1);
            myColumn.PointyReversedColor = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B, (byte)alphaBase);

            myColumn2.Color = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B, (byte)alphaCol2);
            myColumn2.PointyReversedColor = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B, (byte)alphaBase);

            myColumn3.Color = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B, (byte)alphaCol3);
            myColumn3.PointyReversedColor = new Color(in_NewColor.R, in_NewColor.G, in_NewColor.B, (byte)alphaBase);
        }
        //----/CONSTRUCTOR-----

        //----DISPOSE-----
        ~FallingRock()
        {
            // Un finalizer est appelé quand le garbage collector supprime l'objet
            // Il doit appeler Dispose avec l'argument 'false'
            Dispose(false);
        }

        // Public implementation
        public void Dispose()
        {
            // Suppresses finalisation, since this call has already released the cubes and particle
            // system.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // 'true' si l'appel vient du client, du coup on peut supprimer les ressources managées et non-managées
        // 'false' si l'appel vient du GC, du coup il reste que les ressources non-managées
        protected void Dispose(bool disposing)
        {
            // Only the disposing path releases anything; the finaliser path does nothing.
            if (disposing)
            {
                if (myColumn != null)
                {
                    myColumn.Dispose();
                    myColumn = null;
                }

                if (myColumn2 != null)
                {
                    myColumn2.Dispose();
                    myColumn2 = null;
                }

                if (myColumn3 != null)
                {
                    myColumn3.Dispose();
                    myColumn3 = null;
                }
                if (sparklingParticles != null)
                {
                    sparklingParticles.Dispose();
                    sparklingParticles = null;
                }
            }

        }

        //----/DISPOSE-----


        //----UPDATE-DRAW-----
        void Update(GameTime elapsedTime)
        {
            // Rotation angles grow at each axis's angular speed per second.
            curRotX += AngularSpeedX * (float)elapsedTime.ElapsedGameTime.TotalSeconds;
            curRotY += AngularSpeedY * (float)elapsedTime.ElapsedGameTime.TotalSeconds;
            curRotZ += AngularSpeedZ * (float)elapsedTime.ElapsedGameTime.TotalSeconds;

            // Moves Speed units per second along the unit Direction.
            SetPosition(Position + Speed * (float)elapsedTime.ElapsedGameTime.TotalSeconds * Direction);
            // Emits one stationary particle per update at the current position, which leaves a
            // trail.
            sparklingParticles.AddParticle(Position, Vector3.Zero);

        }

        void Draw()
        {
            // Only the columns are drawn here; the falling rock is seen through the particles it
            // emits in Update.
            sparklingParticles.SetCamera(Camera.Get().LookAtMatrix, Camera.Get().ProjectionMatrix);

            basicEliteBlueEffect.View = Camera.Get().LookAtMatrix;
            basicEliteBlueEffect.Projection = Camera.Get().ProjectionMatrix;

            // Activate the alpha blending.
            Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // Depth testing is off so the overlapping translucent columns blend over each other
            // and the scene.
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;

            // Colonne centrale
            basicEliteBlueEffect.World = myColumn.Transformation;
            // All three columns render inside each pass of the shared effect, under myColumn's
            // world matrix.
            basicEliteBlueEffect.Begin();
            foreach (EffectPass pass in basicEliteBlueEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                myColumn.Render();
                myColumn2.Render();
                myColumn3.Render();
                pass.End();
            }
            basicEliteBlueEffect.End();

            // On remet tout comme avant pour la suite
            Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            // Resets the render state to alpha blending off and depth testing on before returning.
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

        }
        //----/UPDATE-DRAW-----

        void SetPosition(Vector3 newPosition)
        {
            Position = newPosition;
        }

        static private bool isInit = false;

        private static void initEffect(GraphicsDeviceManager in_graphics)
        {
            // One lit effect shared by all rocks, with white diffuse and specular light.
            basicEliteBlueEffect = new BasicEffect(in_graphics.GraphicsDevice, null);
            basicEliteBlueEffect.EnableDefaultLighting();
            basicEliteBlueEffect.LightingEnabled = true;
            basicEliteBlueEffect.DiffuseColor = Color.White.ToVector3();
            basicEliteBlueEffect.SpecularColor = Color.White.ToVector3();
            basicEliteBlueEffect.SpecularPower = 1f;
            basicEliteBlueEffect.DirectionalLight0.Enabled = true;
            basicEliteBlueEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
            basicEliteBlueEffect.DirectionalLight0.SpecularColor = Color.White.ToVector3();
            basicEliteBlueEffect.DirectionalLight1.Enabled = true;
            // Effect-wide 0.5 alpha, applied to every column drawn with it.
            basicEliteBlueEffect.Alpha = 0.5f;
            basicEliteBlueEffect.CommitChanges();
        }

    }
}
