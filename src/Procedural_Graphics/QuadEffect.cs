using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Tools;

namespace Peldaro.Procedural_Graphics
{
    #region Redundant Documentation
    /*
     *     Idea of coordinates system :
     *                                          +-------+
     *                                         x| 0   1 |
     *                                          |       |
     *                                         y| 3   2 |
     *                                          +-------+
     */

    #endregion

    /// <summary>
    /// Draw two triangles (++ or +-) in 3D and apply shader to it by creating associated quad
    /// </summary>
    public class QuadEffect : IDisposable
    {
        public Vector3 Position;
        public Vector2 Size;
        public Microsoft.Xna.Framework.Graphics.Color baseColor;

        private GraphicsDevice _graphics;
        public PrimitiveTextureBatch myPrimitiveBatch;

        /// <summary>
        /// Position and Texture coordinates
        /// </summary>
        private Vector3 p1;
        private Vector3 p2;
        private Vector3 p3;
        private Vector3 p4;

        private Vector2 texCoord1;
        private Vector2 texCoord2;
        private Vector2 texCoord3;
        private Vector2 texCoord4;

        /// <summary>
        /// the texture 2D Assigned
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// Current shader HUE input (for instance)
        /// </summary>
        private float currentHUE;

        /// <summary>
        /// Shader used effect
        /// </summary>
        public Effect shaderEffect;

        /// <summary>
        /// Returns angle of moving shader texture
        /// </summary>
        private float texSlideAngle;
        /// <summary>
        /// Returns offset of moving shader texture
        /// </summary>
        private float texSlideOffset;

        private double rotationAngle;
        private double rotationSpeed;

        private Peldaro Game;


        // Stores the Center Position of the Petal (Turning petals only)
        private Vector3 Center;
        // Stores inital angle between p1,p2,p3 and p4 (Turning petals only)
        private double initAnglep1, initAnglep2,
            initAnglep3, initAnglep4;
        // stores the diagonal 1/2 length of the Quad (Turning petals only)
        private float diagoLength;


        // If we use the rotating function
        private bool bIsTurning;

        public QuadEffect(Peldaro in_game, Vector3 in_position, Vector2 in_size, Texture2D in_texture, bool in_bIsTurning)
        {
            this.Game = in_game;
            this.Position = in_position;
            this.Size = in_size;
            this.bIsTurning = in_bIsTurning;
            this.texture = in_texture;

            // coords defining (viewport coordinates)
            this.p1 = this.Position; // not 0-->1 but at default--> position = (0,0,0) but does not matter cause at camera position X,Y,Z-->to the petal
            // Corners go p1 at the position, p2 above it, p3 diagonal and p4 to the right, which
            // matches the texture coordinates below.
            this.p2 = this.Position; p2.Y += this.Size.Y; //0-->1
            this.p3 = this.Position; p3.X += this.Size.X; p3.Y += this.Size.Y;
            this.p4 = this.Position; p4.X += this.Size.X; //0-->1


            if (bIsTurning)
            {
                // Turning quads keep a centre, a half diagonal and each corner's start angle, and
                // rebuild the corners from these every update.
                this.Center = this.Position + new Vector3(this.Size / 2f, 0);

                // Half the diagonal; for example a 2 by 2 quad gives sqrt(1 + 1), about 1.414.
                this.diagoLength = (float)Math.Sqrt(Size.X * Size.X / 4 + Size.Y * Size.Y / 4);

                // Calculating the inital angle for each coordinates
                // From the top right to the bottom right, the program search the angle of each coord in function of the center 
                double angleToAdd = Math.Atan2((Size.X / 2), (Size.Y / 2));
                initAnglep1 = -Math.PI / 2 - angleToAdd;
                initAnglep2 = Math.PI / 2 + angleToAdd;
                initAnglep3 = Math.PI / 2 - angleToAdd;
                initAnglep4 = -Math.PI / 2 + angleToAdd;
            }


            // texture coords defining (texture referential)
            this.texCoord1 = new Vector2(0, 0); // corresponding to point p1
            this.texCoord2 = new Vector2(0, 1); // corresponding to point p2
            this.texCoord3 = new Vector2(1, 1); // corresponding to point p3
            this.texCoord4 = new Vector2(1, 0); // corresponding to point p4

            // color default generation (white)
            this.baseColor = new Microsoft.Xna.Framework.Graphics.Color((byte)255,
                (byte)255,
                (byte)255,
                (byte)255);

            // setting inputs at initial (shaders)
            this.currentHUE = 0.0f;
            // The initial slide angle is 2pi/3, which is 120 degrees.
            this.texSlideAngle = (float)(Math.PI*2/3);
            this.texSlideOffset = 0.0f;
            // Each quad loads the effect and creates its own batch, and Dispose must release that
            // batch.
            this.shaderEffect = in_game.Content.Load<Effect>("PostProcess/SimpleTexture");
            this._graphics = in_game.GraphicsDevice;
            this.myPrimitiveBatch = new PrimitiveTextureBatch(in_game, this.shaderEffect);
        }

        public void SetPosition(Vector3 in_NewPosition)
        {
            this.Position = in_NewPosition;
            // For a turning quad, moving or resizing only changes the centre, the diagonal and the
            // corners' start angles; the corners follow at the next Update.
            if (bIsTurning)
            {
                // The same centre formula as in the constructor, so turning quads stay centred on
                // position plus half size.
                this.Center = this.Position + new Vector3(Size.X / 2, Size.Y / 2, 0);
            }
            else
            {
                // coords defining (viewport coordinates)
                this.p1 = this.Position;
                this.p2 = this.Position; p2.Y += this.Size.Y;
                this.p3 = this.Position; p3.X += this.Size.X; p3.Y += this.Size.Y;
                this.p4 = this.Position; p4.X += this.Size.X;
            }
        }

        public void SetSize(Vector2 in_NewSize)
        {
            this.Size = in_NewSize;
            if (bIsTurning)
            {
                this.Center = this.Position + new Vector3(Size.X / 2, Size.Y / 2, 0);
                this.diagoLength = (float)Math.Sqrt(in_NewSize.X * in_NewSize.X / 4 + in_NewSize.Y * in_NewSize.Y / 4);
                double angleToAdd = Math.Atan2((Size.X / 2), (Size.Y / 2));
                initAnglep1 = -Math.PI / 2 - angleToAdd;
                initAnglep2 = Math.PI / 2 + angleToAdd;
                initAnglep3 = Math.PI / 2 - angleToAdd;
                initAnglep4 = -Math.PI / 2 + angleToAdd;
            }
            else
            {
                // coords defining (viewport coordinates)
                this.p1 = this.Position;
                this.p2 = this.Position; p2.Y += this.Size.Y;
                this.p3 = this.Position; p3.X += this.Size.X; p3.Y += this.Size.Y;
                this.p4 = this.Position; p4.X += this.Size.X;
            }
        }

        private void resetPositions()
        {
            // Each corner sits diagoLength from the centre at its start angle plus the current
            // rotation, so the quad keeps its shape.
            p1 = Center + new Vector3((float)Math.Cos(initAnglep1 + rotationAngle) * diagoLength,
                                        (float)Math.Sin(initAnglep1 + rotationAngle) * diagoLength,
                                        0);
            p2 = Center + new Vector3((float)Math.Cos(initAnglep2 + rotationAngle) * diagoLength,
                                        (float)Math.Sin(initAnglep2 + rotationAngle) * diagoLength,
                                        0);
            p3 = Center + new Vector3((float)Math.Cos(initAnglep3 + rotationAngle) * diagoLength,
                                        (float)Math.Sin(initAnglep3 + rotationAngle) * diagoLength,
                                        0);
            p4 = Center + new Vector3((float)Math.Cos(initAnglep4 + rotationAngle) * diagoLength,
                                        (float)Math.Sin(initAnglep4 + rotationAngle) * diagoLength,
                                        0);
        }

        public void SetRotationSpeed(double in_Speed)
        {
            // The speed is in radians added per Update call, not per second, so the turn rate
            // depends on the frame rate.
            this.rotationSpeed = in_Speed;
        }

        #region Dispose

        /// <summary>
        /// Destructor called by Garbage collector.
        /// Note: DO NOT call in sequence (elapsedTime) : try so would force Dispose(true) that releases managed resources
        /// as well as unmanaged.
        /// </summary>
        ~QuadEffect()
        {
            Dispose(false);
        }

        /// <summary>
        /// Call by protected methods, means for destructor, it must occures that garbage collector is called, so 
        /// when user call Dispose() it cares everything on unmanaged.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// private member protected, occures that is used for both cases : 
        /// the destructor with bool = disposing var = false, and Dispose() with var = true.
        /// If parameter is false, it means that it is called by destructor so at this moment standard dispsoable) objects
        /// could not be disposed like normal (they are already disposed automatically).
        /// Sometimes ther is nothing to do with disposing philosophy, we c.a.n treat unmanaged.
        /// </summary>
        /// <param name="disposing">call equals 'true' if is user (programmer) who called the dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the batch is released here; the shared effect and the texture come from the
                // content manager and the caller.
                myPrimitiveBatch.Dispose();
            }
        }

        #endregion

        public void Draw()
        {
            // Drawing after Dispose is skipped because the batch reports itself disposed.
            if (myPrimitiveBatch.isDisposed==false)
            {
                // Alpha blending is on and depth writes are off so the transparent quad blends
                // without hiding what is drawn behind it.
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable= true;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
			
                myPrimitiveBatch.SetParamsForSimpleTex(texture);

                // primitive batch drawing
                myPrimitiveBatch.Begin(PrimitiveType.TriangleList);

                // The texture coordinates are applied in a swapped order from the corner comments,
                // which flips the image on the quad.
                myPrimitiveBatch.AddVertex(p1, baseColor, texCoord2); // triangle 1
                myPrimitiveBatch.AddVertex(p2, baseColor, texCoord1);
                myPrimitiveBatch.AddVertex(p3, baseColor, texCoord4);

                myPrimitiveBatch.AddVertex(p1, baseColor, texCoord2); // triangle 2
                myPrimitiveBatch.AddVertex(p3, baseColor, texCoord4);
                myPrimitiveBatch.AddVertex(p4, baseColor, texCoord3);

                myPrimitiveBatch.End();

                // Restores the render states so later draws get opaque blending and depth writes
                // again.
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }
        }

        public void Update(GameTime elapsedTime)
        {
            if (bIsTurning)
            {
                // rotationAngle grows without bound; Cos and Sin handle any value, but float
                // precision drops over long runs.
                rotationAngle += rotationSpeed;
                resetPositions(); // rotate !
            }
        }
    }
}
