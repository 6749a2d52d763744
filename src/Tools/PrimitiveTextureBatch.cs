#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;

#endregion

namespace Peldaro.Tools
{
    /// <summary>
    /// Batches textured, coloured vertices and draws them through a custom shader effect. Only list
    /// primitive types are accepted, so a flush can split the buffer at any whole primitive without
    /// breaking one in two.
    /// </summary>
    public class PrimitiveTextureBatch : IDisposable
    {
        /// <summary>
        /// The default size of the vertex and index buffers.
        /// </summary>
        private const int DefaultBufferSize = 500;
        /// <summary>
        /// The vertex array used to buffer vertex data.
        /// </summary>
        private VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[DefaultBufferSize];
        /// <summary>
        /// The points to add into a set of vertices for the current primitives.
        /// </summary>
        private int positionInBuffer;
        /// <summary>
        /// The vertex declaration in use.
        /// </summary>
        private VertexDeclaration vertexDeclaration;
        /// <summary>
        /// The GraphicsDevice used to draw any primitives batched.
        /// </summary>
        private GraphicsDevice device;
        /// <summary>
        /// Which primitive type is currently being batched.
        /// </summary>
        private PrimitiveType primitiveType;

        /// <summary>
        /// How many vertices every primitive consists of.
        /// </summary>
        private int numVertsPerPrimitive;

        /// <summary>
        /// Is Begin called, but not End?
        /// </summary>
        private bool hasBegun;
        /// <summary>
        /// Has this primitive batch been disposed?
        /// </summary>
        public bool isDisposed;

        public static PrimitiveBatch primitiveBatchScreenCoord;
        public static PrimitiveBatch primitiveBatchWorldCoord;

        /// <summary>
        /// Source of the graphics device and vertex declaration; the device is read once in the
        /// constructor.
        /// </summary>
        private Peldaro Game;
        public Effect shaderEffect;

        /// <summary>
        /// Constructs a new PrimitiveTextureBatch.
        /// </summary>

        public PrimitiveTextureBatch(Peldaro in_game, Effect in_shaderEffect)
        {
            Game=in_game;
            device = Game.GraphicsDevice;
            vertexDeclaration = new VertexDeclaration(
                Game.GraphicsDevice, VertexPositionColorTexture.VertexElements);
            shaderEffect = in_shaderEffect;
        }

        /// <summary>
        /// Called when the PrimitiveBatch is being disposed.
        /// </summary>
        /// <remarks>
        /// If disposing is true, the PrimitiveBatch is being disposed by a user's code. Otherwise, it is being disposed by the finalizer.
        /// </remarks>
        /// <param name="disposing">True, if disposing was initiated by user's code; otherwise false.</param>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the vertex declaration is released; the shader effect is passed in by the caller
        /// and is never disposed here. A second call does nothing because isDisposed is already
        /// set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                
                if (this.vertexDeclaration != null)
                {
                    vertexDeclaration.Dispose();
                }
                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Each SetParams method must run before Begin, because Begin starts the effect and its
        /// first pass with whatever technique and parameters are current then.
        /// </summary>
        public void SetParamsForHue(Texture2D texture, float currentHue)
        {
            shaderEffect.Parameters["UserTexture"].SetValue(texture);
            // The camera's combined matrix is read at call time, so the parameters must be set
            // again when the camera moves between batches.
            shaderEffect.Parameters["WorldViewProj"].SetValue(Camera.Get().WorldViewProjection);
            
            shaderEffect.Parameters["HueOffset"].SetValue(currentHue);
            shaderEffect.CurrentTechnique = shaderEffect.Techniques["TransformAndTexture"];
        }

        public void SetParamsForTexSlide(Texture2D texture, float offset, float angle)
        {
            shaderEffect.Parameters["UserTexture"].SetValue(texture);
            shaderEffect.Parameters["WorldViewProj"].SetValue(Camera.Get().WorldViewProjection);
            
            shaderEffect.Parameters["TextureOffset"].SetValue(offset);
            shaderEffect.Parameters["Angle"].SetValue(angle);

            shaderEffect.CurrentTechnique = shaderEffect.Techniques["TextureSlide1"];
        }

        public void SetParamsForSimpleTex(Texture2D texture)
        {
            shaderEffect.Parameters["UserTexture"].SetValue(texture);
            shaderEffect.Parameters["WorldViewProj"].SetValue(Camera.Get().WorldViewProjection);

            shaderEffect.CurrentTechnique = shaderEffect.Techniques["SimpleTexture1"];
        }

        public void SetParamsForSimpleColor(Color colorToPass)
        {
            shaderEffect.Parameters["WorldViewProj"].SetValue(Camera.Get().WorldViewProjection);
            shaderEffect.Parameters["UniformColor"].SetValue(colorToPass.ToVector4());
            shaderEffect.CurrentTechnique = shaderEffect.Techniques["SimpleColor1"];
        }
        /// <summary>
        /// Begin is called to tell the PrimitiveBatch what kind of primitives will be
        /// batched, and to tell it to prepare for rendering.
        /// </summary>
        /// <param name="primitiveType">The type of primitives that will be drawn.</param>
        public void Begin(PrimitiveType primitiveType)
        {
            if (hasBegun)
            {
                throw new InvalidOperationException
                    ("End must be called before Begin can be called again.");
            }

            //make sure the PrimitaveType is supported
            #region PrimitaveType checking
            if (primitiveType == PrimitiveType.LineStrip
            || primitiveType == PrimitiveType.TriangleFan
            || primitiveType == PrimitiveType.TriangleStrip) 
            {
                throw new NotSupportedException
                    ("The specified primitiveType is not supported by PrimitiveBatch.");
            }
            #endregion

            this.primitiveType = primitiveType;
            this.numVertsPerPrimitive = NumVertsPerPrimitive(primitiveType);
            
            // Must be set before drawing, because DrawUserPrimitives reads the vertex layout from
            // the device.
            device.VertexDeclaration = vertexDeclaration;
            shaderEffect.Begin();
            // Only pass 0 is applied; a technique with more passes would have its later passes
            // skipped.
            shaderEffect.CurrentTechnique.Passes[0].Begin();
            hasBegun = true;
        }

        
        public void AddVertex(Vector2 vertex, Color color, Vector2 texCoord)
        {
            AddVertex(new Vector3(vertex, 0), color, texCoord);
        }

        /// <summary>
        /// Adds a vertex to the batch. It is not drawn until End is called.
        /// </summary>
        /// <param name="vertex">The vertex's position.</param>
        /// <param name="color">The vertex's color multiplied</param>
        /// <param name="texCoord">The texture Coordinate.</param>
        public void AddVertex(Vector3 vertex, Color color, Vector2 texCoord)
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before AddVertex can be called.");
            }

            // are we starting a new primitive?
            bool newPrimitive = ((positionInBuffer % numVertsPerPrimitive) == 0);

            // will this primitive fit in the vertex array?
            if (newPrimitive && ((positionInBuffer + numVertsPerPrimitive) >= vertices.Length))
            {
                // nope. Better flush.
                Flush();
                
            }

            vertices[positionInBuffer].Position = vertex;
            vertices[positionInBuffer].Color = color;
            vertices[positionInBuffer].TextureCoordinate = texCoord;
            
            // The count grows by one vertex at a time, so a primitive left half-built at End is
            // dropped by the integer division in Flush.
            ++positionInBuffer;
            
        }

        /// <summary>
        /// End is called once all the primitives have been drawn using AddVertex.
        /// it will call Flush to actually submit the draw call to the graphics card, and
        /// then tell the basic effect to end.
        /// </summary>
        public void End()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before End can be called.");
            }

            // Draw whatever the user wanted us to draw
            Flush();
            shaderEffect.CurrentTechnique.Passes[0].End();
            shaderEffect.End();
            hasBegun = false;
        }

        private void Flush()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before Flush can be called.");
            }

            // no sense in drawing if we don't have any verts
            if (positionInBuffer == 0)
                return;

            // how many primitives will we draw?
            int primitiveCount = positionInBuffer / numVertsPerPrimitive;

            device.DrawUserPrimitives<VertexPositionColorTexture>(primitiveType, vertices,
                0, primitiveCount);
            
            // The whole buffer is reset, including any leftover vertices of an unfinished
            // primitive.
            positionInBuffer = 0;
        }

        private static int NumVertsPerPrimitive(PrimitiveType primitive)
        {
            switch (primitive)
            {
                case PrimitiveType.PointList:
                    return 1;
                case PrimitiveType.LineList:
                    return 2;
                case PrimitiveType.TriangleList:
                    return 3;
                default:
                    throw new InvalidOperationException
                        ("primitive is not valid");
            }
        }
    }
    
}
