/*
 * Builds a flat ring in the z=0 plane between two radii as a triangle strip and keeps it in GPU
 * buffers. Load must run before Render, which only sets the buffers and issues the draw. The
 * geometry is built from the radii current at Load time, so later changes to the public radius
 * fields leave it unchanged. Scale, rotation and translation are kept as separate matrices and
 * recombined whenever one setter runs. Callers read the result through Transformation. Dispose
 * releases the buffers and nulls them, after which Render draws nothing.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Peldaro.Procedural_Graphics
{
    public class Disk : IDisposable 
    {

        public float smallRadius;
        public float bigRadius;
        /// <summary>
        /// Constructor-time radii, exposed through smallR and bigR even if the public radius fields
        /// are changed afterwards.
        /// </summary>
        private float initSmallR;
        private float initBigR;
        public Color color;
        /// <summary>
        /// Each segment adds two vertices, and indices are shorts, so 2*nbSegments-1 has to fit in
        /// a short.
        /// </summary>
        private int nbSegments;
        private float alpha;
        private float initAlpha;

        private GraphicsDevice _device;
        private Matrix _transformationMatrix;
        private Matrix _translationMatrix;
        public Matrix _scaleMatrix;
        private Matrix _rotationMatrix;
        private float _rotationX;
        private float _rotationY;
        private float _rotationZ;
        private float _x;
        private float _y;
        private float _z;
        public float _width;
        public float _height;
        public float _depth;

        private VertexBuffer _vertexBuffer;
        private IndexBuffer _indexBuffer;
        private VertexDeclaration vertexDecl;

        public Matrix Transformation
        {
            get { return _transformationMatrix; }
            set { _transformationMatrix = value; }
        }

        public float X { get { return _x; } }
        public float Y { get { return _y; } }
        public float Z { get { return _z; } }

        public float smallR { get { return initSmallR; } }
        public float bigR { get { return initBigR; } }
        
        public float Alpha { get { return alpha; } }
        public Disk (float in_smallRadius, float in_bigRadius, Color in_color, int in_nbSegments, float in_alpha)
        {
            smallRadius = in_smallRadius;
            bigRadius = in_bigRadius;
            color = in_color;
            nbSegments = in_nbSegments;
            alpha = in_alpha;
            
            initSmallR = smallRadius;
            initBigR = bigRadius;
            initAlpha = alpha;

            _rotationMatrix = Matrix.Identity;
            _translationMatrix = Matrix.Identity;
            _scaleMatrix = Matrix.CreateScale(1.0f,1.0f,1.0f);
        }
        public void Dispose()
        {
           

            if (_vertexBuffer != null)
                _vertexBuffer.Dispose();

            if (_indexBuffer != null)
                _indexBuffer.Dispose();

            if (vertexDecl != null)
                vertexDecl.Dispose();

            _indexBuffer = null;
            _vertexBuffer = null;
            vertexDecl = null;
        }

        public void Load(GraphicsDevice device)
        {
            _device = device;
            
            InitializeIndices();

            InitializeVertices();
            vertexDecl = new VertexDeclaration(_device, VertexPositionNormalTexture.VertexElements);
            
        }

        private void InitializeVertices()
        {
            float x, y;
            float z = 0.0f;
            float rad;
            
            Vector3 normal = new Vector3(0.0f, 0.0f, 1.0f);

            // Vertex 2i is on the inner circle and 2i+1 on the outer circle at the same angle.
            // With nbSegments 4 the angles are 0, 90, 180 and 270 degrees, so vertex 0 is
            // (smallRadius,0) and vertex 1 is (bigRadius,0).
            var vertices = new VertexPositionNormalTexture[2*nbSegments];

            for (int i = 0; i < nbSegments; i++)
            {
                rad = MathHelper.ToRadians(i * (360.0f / nbSegments));
                x = smallRadius * (float)Math.Cos(rad);
                y = smallRadius * (float)Math.Sin(rad);

                vertices[2*i].Position = new Vector3(x,y,z);
                vertices[2*i].Normal = normal;
                // Texture coordinates are the raw x,y positions, so they span -bigRadius to
                // bigRadius instead of 0 to 1.
                vertices[2*i].TextureCoordinate = new Vector2(x, y);

                x = bigRadius * (float)Math.Cos(rad);
                y = bigRadius * (float)Math.Sin(rad);

                vertices[2*i +1].Position = new Vector3(x,y,z);
                vertices[2*i+1].Normal = normal;
                vertices[2*i+1].TextureCoordinate = new Vector2(x, y);
            }

            _vertexBuffer = new VertexBuffer(_device ,typeof(VertexPositionNormalTexture), 2*nbSegments, BufferUsage.None);
            _vertexBuffer.SetData<VertexPositionNormalTexture>(vertices);
        }

        private void InitializeIndices()
        {
            // The indices run 0 to 2n-1 and then repeat 0 and 1 to close the ring. With nbSegments
            // 4 that is 0..7,0,1, ten indices in all.
            var indices = new short[2*nbSegments+2];

            for (int i = 0; i < nbSegments; i++)
            {
                indices[2*i] = (short)(2*i);
                indices[2*i + 1] = (short)(2 * i+1);
            }

            indices[2*nbSegments] = 0;
            indices[2 * nbSegments + 1] = 1;

            _indexBuffer = new IndexBuffer(_device, typeof(short), 2*nbSegments+2, BufferUsage.WriteOnly);
            _indexBuffer.SetData<short>(indices);
        }

       

        public void Render()
        {
            // Skips drawing before Load and after Dispose, when the buffers are null.
            if (_vertexBuffer != null)
            {
                _device.Vertices[0].SetSource(_vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                _device.Indices = _indexBuffer;
                _device.VertexDeclaration = vertexDecl;
                // A strip of 2n+2 indices yields 2n triangles, which is the primitive count passed
                // here: 8 for nbSegments 4.
                _device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, 2 * nbSegments, 0, 2 * nbSegments);


            }
        }

        public void SetRotation(float rotationX, float rotationY, float rotationZ)
        {
            _rotationX = rotationX;
            _rotationY = rotationY;
            _rotationZ = rotationZ;
            // With XNA's row-vector matrices this applies the X rotation first, then Y, then Z.
            _rotationMatrix = Matrix.CreateRotationX(rotationX) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationZ(rotationZ);
            UpdateTransformation();
        }

        /// <summary>
        /// _height takes the Z value and _depth the Y value, while the scale matrix uses X, Y and Z
        /// in their given order.
        /// </summary>
        public void SetSize(float X, float Y, float Z)
        {
            _width = X;
            _height = Z;
            _depth = Y;
            _scaleMatrix = Matrix.CreateScale(X, Y, Z);
            UpdateTransformation();
        }

        public void SetSize(Vector3 size)
        {
            _width = size.X;
            _height = size.Z;
            _depth = size.Y;
            _scaleMatrix = Matrix.CreateScale(size.X, size.Y, size.Z);
            UpdateTransformation();
        }

        public float GetSizeX() { return _width; }

        public void SetAlpha(float in_newAlpha)
        {
            alpha = in_newAlpha;
        }
        
        public void SetPosition(Vector3 location)
        {
            _x = location.X;
            _y = location.Y;
            _z = location.Z;
            _translationMatrix = Matrix.CreateTranslation(location.X, location.Y, location.Z);
            UpdateTransformation();
        }

        private void UpdateTransformation()
        {
            // Vertices are scaled first, then rotated, then translated, so rotation and scaling
            // happen about the local origin.
            _transformationMatrix = _scaleMatrix * _rotationMatrix * _translationMatrix;
        }

        public Vector3 GetCenter()
        {
            // Returns the last SetPosition location, or the origin if it was never called.
            return new Vector3(X, Y, Z); 
        }
    }
}
