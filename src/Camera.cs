/*
 * Singleton camera that hovers above the z = 0 play plane and looks straight down at it. Each
 * Update damps its position toward the followed object's center, but keeps an axis still whenever
 * moving it would bring the visible area within 5 units of the level's edge. MoveTo and the timed
 * StartMovingTo/MoveToSlowly pair place it directly instead. Each of these rebuilds the look-at
 * matrix and the combined WorldViewProjection that WorldToScreenSpaceNormalized uses. Initialize
 * must run first to build the projection and the view extents.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Peldaro.Gameplay;
using Peldaro.Tools;
using Peldaro.Procedural_Graphics;

namespace Peldaro
{
    class Camera
    {
        public static Camera instance;
        private Matrix projectionMatrix;
        public Matrix WorldViewProjection;
        public GameplayObject2D objToFollow;
        private Vector3 objToFollowCenter;
        private Matrix lookAtMatrix = Matrix.Identity;

        private Peldaro myGame;
        private GraphicsDeviceManager myGraphics;

        /// <summary>
        /// Height of the camera above the z = 0 plane; it also sets the visible extents computed in
        /// Initialize.
        /// </summary>
        public float DistanceToShip = 50;
        public Vector3 Position;

        /// <summary>
        /// Approximate width and height of the visible area on the plane, in world units; half of
        /// each is applied to either side when clamping in UpdateLookAtMatrix.
        /// </summary>
        public float distViewX;
        public float distViewY;

        private float ratio;

        public float offsetSafetyX = 10;
        public float offsetSafetyY = 5;

        //For moving to. When user press fire, we create another point of view where the camera should go.
        private TimeSpan timeToMove;
        private TimeSpan timeSinceMoveStart;
        private Vector3 PositionObjective;
        private Vector3 PositionInit;
        private float dt;
        private float factor;

        private Vector3 look;
        private Vector3 up;

        //Cached values for performance
        private Vector3 positionTemp;
        private Vector3 PositionScreen;
        private Vector2 PosSS;

        private Camera()
        {
        }

        /// <summary>
        /// Creates the single instance on first call; Initialize must still be called on it before
        /// use.
        /// </summary>
        public static Camera Get()
        {
            if (instance == null) { instance = new Camera(); }
            return instance;
        }

        public Matrix ProjectionMatrix
        {
            set { projectionMatrix = value; }
            get { return (projectionMatrix); }
        }
        // Matrix modifications
        public Matrix LookAtMatrix
        {
            get { return lookAtMatrix; }
            set { lookAtMatrix = value; }
        }

        // on creation
        public void Initialize(Peldaro game)
        {
            myGame = game;
            myGraphics = myGame.graphics;
            // The projection is built first because it sets ratio, which the vertical extent below
            // divides by.
            CreateProjectionMatrix(game.graphics);
            // With DistanceToShip 50, tan(45°) = 1 gives a width of 50; on a 4:3 display, 45 /
            // 1.333 ≈ 33.75° gives a height of about 33.4.
            distViewX = (float)Math.Tan(MathHelper.ToRadians(45)) * DistanceToShip;
            distViewY = (float)Math.Tan(MathHelper.ToRadians(45 / ratio)) * DistanceToShip;

            WorldViewProjection = LookAtMatrix * ProjectionMatrix;
            PosSS = Vector2.One;
        }

        /// <summary>
        /// Transforms through WorldViewProjection and divides X and Y by the transformed Z; the
        /// shared PosSS field is reused, and the division returns a new vector.
        /// </summary>
        public Vector2 WorldToScreenSpaceNormalized(Vector3 worldCoordinate)
        {
            PositionScreen = Vector3.Transform(worldCoordinate, WorldViewProjection);
            PosSS.X = PositionScreen.X;
            PosSS.Y = PositionScreen.Y;
            return (PosSS / PositionScreen.Z);
        }

        public void setObjToFollow(GameplayObject2D in_objToFollow)
        {
            objToFollow = in_objToFollow;
        }

        public void Update(GameTime elapsedTime)
        {
            UpdateLookAtMatrix(elapsedTime);
        }

        //PictureTaking
        public void StartMovingTo(Vector3 in_position, TimeSpan in_timeToMove)
        {
            timeToMove = in_timeToMove;
            timeSinceMoveStart = TimeSpan.Zero;
            PositionObjective = in_position;
            PositionInit = Position;
        }

        public bool MoveToSlowly(GameTime elapsedTime)
        {
            timeSinceMoveStart += elapsedTime.ElapsedGameTime;
            // Fraction of the move time used so far; for example, 0.5 s into a 2 s move gives
            // 0.25.
            factor = (float)(timeSinceMoveStart.Ticks / (double)timeToMove.Ticks);

            if (factor >= 1)
            {
                // Once the time is used up, the camera is not moved again, and false tells the
                // caller the move is over.
                return false;
            }

            else
            {
                dt = (float)(elapsedTime.ElapsedRealTime.TotalMilliseconds / 1000f);
                // The last Damping argument is 1 - factor (0.75 in the example above), and it
                // falls toward 0 as the move nears its end.
                MoveTo(MathTool.Get().Damping(Position, PositionObjective, dt, 1 - factor));
            }
            return true;
        }

        /// <summary>
        /// Places the camera exactly at the given point, including its Z, and aims it straight down
        /// at the point below it on z = 0.
        /// </summary>
        public void MoveTo(Vector3 positionToMove)
        {
            look = new Vector3(positionToMove.X, positionToMove.Y, 0);
            up = Vector3.UnitY;

            Position = positionToMove;
            LookAtMatrix = Matrix.CreateLookAt(positionToMove, look, up);
            WorldViewProjection = LookAtMatrix * ProjectionMatrix;
        }

        // Private methods
        private void CreateProjectionMatrix(GraphicsDeviceManager myGraphics)
        {
            // 45° field of view with near and far planes at 1 and 75, which contain the z = 0
            // plane when the camera sits 50 above it.
            ratio = myGraphics.GraphicsDevice.DisplayMode.AspectRatio;
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView( MathHelper.ToRadians(45), ratio, 1f, 75f);
        }

        private void UpdateLookAtMatrix(GameTime elapsedTime)
        {
            // objToFollow must be set through setObjToFollow before the first Update, and the
            // game's current level must exist for the bounds below.
            objToFollowCenter = objToFollow.GetCenter();

            dt = (float)(elapsedTime.ElapsedRealTime.TotalMilliseconds / 1000f);

            positionTemp = MathTool.Get().Damping(Position, objToFollowCenter, dt, 0.3f);

            float xMinView = positionTemp.X - distViewX / 2;
            float xMinLevel = myGame.myWorld.myLevel.BottomLeftcorner.X  + 5;

            // When moving left, the old X is kept if the view's left edge would come within 5
            // units of the level's left border; the next frame tries again.
            if (positionTemp.X < Position.X && xMinView < xMinLevel)
            {
                positionTemp.X = Position.X;
            }

            else if (positionTemp.X > Position.X)
            {
                float xMaxView = positionTemp.X + distViewX / 2;
                float xMaxLevel = myGame.myWorld.myLevel.BottomLeftcorner.X  + myGame.myWorld.myLevel.Size.X - 5;

                if (xMaxView > xMaxLevel)
                {
                    positionTemp.X = Position.X;
                }
            }

            // Same rule on Y, using the vertical extent and the level's bottom and top borders.
            float yMinView = positionTemp.Y - distViewY / 2;
            float yMinLevel = myGame.myWorld.myLevel.BottomLeftcorner.Y + 5;

            if (positionTemp.Y < Position.Y && yMinView < yMinLevel)
            {
                positionTemp.Y = Position.Y;
            }

            else if (positionTemp.Y > Position.Y)
            {
                float yMaxView = positionTemp.Y + distViewY / 2;
                float yMaxLevel = myGame.myWorld.myLevel.BottomLeftcorner.Y + myGame.myWorld.myLevel.Size.Y - 5;

                if (yMaxView > yMaxLevel)
                {
                    positionTemp.Y = Position.Y;
                }
            }

            // Z is reset to DistanceToShip, replacing any height set by MoveTo.
            Position = new Vector3(positionTemp.X, positionTemp.Y, DistanceToShip);

            look = new Vector3(Position.X, Position.Y, 0);
            up = new Vector3(0, 1, 0);

            LookAtMatrix = Matrix.CreateLookAt(Position, look, up);
            WorldViewProjection = LookAtMatrix * ProjectionMatrix;
        }
    }
}
