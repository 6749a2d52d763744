using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Peldaro.Tools
{
    /// <summary>
    /// Batches points, lines or triangles and draws them in as few DrawUserPrimitives calls as
    /// possible. Calls must follow the order Begin, then AddVertex any number of times, then End.
    /// </summary>
    public class PrimitiveBatch : IDisposable
    {
        const int DefaultBufferSize = 500;

        // a block of vertices that calling AddVertex will fill. Flush will draw using
        // this array, and will determine how many primitives to draw from
        // positionInBuffer.
        VertexPositionColor[] vertices = new VertexPositionColor[DefaultBufferSize];

        // keeps track of how many vertices have been added. this value increases until
        // we run out of space in the buffer, at which time Flush is automatically
        // called.
        int positionInBuffer = 0;

        // a VertexDeclaration object, which lets us use our VertexPositionColor
        // vertex type with the graphics card. This is created from the GraphicsDevice and
        // the VertexElements found in our VertexType
        VertexDeclaration vertexDeclaration;

        // a BasicEffect, which contains the shader that we will use to draw our
        // primitives.
        public BasicEffect basicEffect;

        // the device that will draw all of our primitives
        GraphicsDevice device;

        // this value is set by Begin, and is the type of primitive we are drawing.
        PrimitiveType primitiveType;

        // how many verticse each of those primitives requires
        int numVertsPerPrimitive;

        // Keeps track of whether begin has been called yet
        bool hasBegun = false;

        // Keeps track of whether this object has been disposed yet.
        bool isDisposed = false;

        bool bUseScreenCoordinates = false;

        public static PrimitiveBatch primitiveBatchScreenCoord;
        public static PrimitiveBatch primitiveBatchWorldCoord;

        /// <summary>
        /// This must run after the graphics device and camera exist, because the world batch reads
        /// Camera.Get() in its constructor.
        /// </summary>
        public static void Initialize(GraphicsDevice graphicsDevice)
        {
            primitiveBatchScreenCoord = new PrimitiveBatch(graphicsDevice, true);
            primitiveBatchWorldCoord = new PrimitiveBatch(graphicsDevice, false);
        }

        public PrimitiveBatch(GraphicsDevice graphicsDevice, bool in_bUseScreenCoordinates)
        {
            bUseScreenCoordinates = in_bUseScreenCoordinates;

            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            device = graphicsDevice;
            vertexDeclaration = new VertexDeclaration(graphicsDevice,
                                        VertexPositionColor.VertexElements);

            if (bUseScreenCoordinates)
            {
                basicEffect = new BasicEffect(graphicsDevice, null);
                basicEffect.VertexColorEnabled = true;

                // Bottom is the viewport height and top is 0, so Y grows downward and vertex
                // positions map directly to pixel coordinates.
                basicEffect.Projection = Matrix.CreateOrthographicOffCenter
                   (0, graphicsDevice.Viewport.Width,     // left, right
                    graphicsDevice.Viewport.Height, 0,    // bottom, top
                    0, 1);
            }
            else
            {
                basicEffect = new BasicEffect(graphicsDevice, null);
                basicEffect.VertexColorEnabled = true;
                // The world-coordinate batch reads the camera once, when it is built. The view
                // matrix is refreshed on every Begin, but the projection is not.
                basicEffect.Projection = Camera.Get().ProjectionMatrix;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The Dispose function actually releases our resources, and is
        /// implemented from IDisposable
        /// </summary>
        /// <param name="disposing">
        /// Disposing should be true when called from Dispose, and false when
        /// called from the finalizer -- indicating that only unmanaged
        /// resources should be released.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // No finalizer calls this, so it only does work when disposing is true. The isDisposed
            // flag makes repeated Dispose calls harmless.
            if (disposing && !isDisposed)
            {
                if (vertexDeclaration != null)
                    vertexDeclaration.Dispose();
                if (basicEffect != null)
                    basicEffect.Dispose();

                isDisposed = true;
            }
        }

        public void Begin(PrimitiveType primitiveType)
        {
            if (hasBegun)
            {
                throw new InvalidOperationException
                    ("End must be called before Begin can be called again.");
            }

            //check to make sure you can actually draw something with this
            //primitive type
            if (primitiveType == PrimitiveType.LineStrip ||
                primitiveType == PrimitiveType.TriangleFan ||
                primitiveType == PrimitiveType.TriangleStrip)
            {
                throw new NotSupportedException
                    ("The specified primitiveType is not supported by PrimitiveBatch.");
            }


            this.primitiveType = primitiveType;
            this.numVertsPerPrimitive = NumVertsPerPrimitive(primitiveType);

            //tell our GraphicsDevice to use our VertexDeclaration
            device.VertexDeclaration = vertexDeclaration;


            //tell our basicEffect to begin using its technique
            if (!bUseScreenCoordinates)
                basicEffect.View = Camera.Get().LookAtMatrix;
            
            basicEffect.Begin();
            basicEffect.CurrentTechnique.Passes[0].Begin();

            hasBegun = true;
        }

        public void AddVertex(Vector2 vertex, Color color)
        {
            AddVertex(new Vector3(vertex, 0), color);
        }
        public void AddVertex(Vector3 vertex, Color color)
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before AddVertex can be called.");
            }

            // are we starting a new primitive? if so, and there will not be enough room
            // for a whole primitive, flush.
            bool beginsNewPrimitive = (positionInBuffer % numVertsPerPrimitive) == 0;
            // Flushes only at a primitive boundary, so a triangle or line is never split across
            // two draw calls. The test uses >= rather than >, which leaves one slot unused. With
            // 500 vertices and triangles, a flush happens once 498 vertices are filled.
            if (beginsNewPrimitive && (positionInBuffer + numVertsPerPrimitive) >= vertices.Length)
            {
                Flush();
            }

            vertices[positionInBuffer].Position = vertex;
            vertices[positionInBuffer].Color = color;

            positionInBuffer++;
        }

        public void End()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before End can be called.");
            }

            // Draw whatever the user wanted us to draw
            Flush();

            basicEffect.CurrentTechnique.Passes[0].End();

            basicEffect.End();

            hasBegun = false;
        }

        void Flush()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before Flush can be called.");
            }

            //no sense flushing if there's nothing to flush
            if (positionInBuffer == 0)
                return;

            // how many vertices will we draw, and how many primitives?
            int primitiveCount = positionInBuffer / numVertsPerPrimitive;

            // Vertices past the last whole primitive are dropped, because primitiveCount uses
            // integer division. For example, 7 vertices with TriangleList draw 2 triangles, and
            // the seventh vertex is discarded when positionInBuffer resets.
            device.DrawUserPrimitives<VertexPositionColor>(primitiveType, vertices, 0, primitiveCount);

            // reset our position to 0, so we can now refill the vertex array
            positionInBuffer = 0;
        }

        /// <summary>
        /// This only receives list types, because Begin has already rejected strips and fans.
        /// </summary>
        static int NumVertsPerPrimitive(PrimitiveType primitive)
        {
            int numVertsPerPrimitive;
            switch (primitive)
            {
                case PrimitiveType.PointList:
                    numVertsPerPrimitive = 1;
                    break;
                case PrimitiveType.LineList:
                    numVertsPerPrimitive = 2;
                    break;
                case PrimitiveType.TriangleList:
                    numVertsPerPrimitive = 3;
                    break;
                default:
                    throw new InvalidOperationException("primitive is not valid");
            }

            return numVertsPerPrimitive;

        }
    }
}
