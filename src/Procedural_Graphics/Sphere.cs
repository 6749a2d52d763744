/*
 * Builds a unit-sphere mesh on the GPU and draws it as one indexed triangle strip. The constructor
 * only computes buffer sizes from the ring and segment counts. Load must then be called with a
 * device to fill the index and vertex buffers before Render can draw. SetSize, SetRotation and
 * SetPosition each rebuild one part of the Transformation matrix for the caller to apply; Render
 * itself sets no matrices. Dispose releases the buffers and the vertex declaration.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Procedural_Graphics
{
    public class Sphere : IDisposable
    {
        private int _numberOfRings;
        public int SegmentsNumber
        {
            get { return _numberOfSegments; }
            set { _numberOfSegments = value; }
        }

        private int _numberOfSegments;

        public int RingsNumber
        {
            get { return _numberOfRings; }
            set { _numberOfRings = value; }
        }

        private int _verticesNumber;

        private int _indicesNumber;    //The indices needed by vertexbuffer

        private int _polygonsNumber;   //The amount of polygons needed

        private GraphicsDevice _device;

        private VertexBuffer _vertexBuffer;

        private IndexBuffer _indexBuffer;

        private float _width;
        public float Width
        {
            get { return _width; }
        }

        private float _height;
        public float Height
        {
            get { return _height; }
        }

        private float _depth;
        public float Depth
        {
            get { return _depth; }
        }

        private float _x;
        public float X
        {
            get { return _x; }
        }

        private float _y;
        public float Y
        {
            get { return _y; }
        }

        private float _z;
        public float Z
        {
            get { return _z; }
        }

        Color _color = Color.TransparentWhite;
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        float _rotationX;      //Sphere rotateX
        float _rotationY;      //Sphere rotateY
        float _rotationZ;      //Sphere rotateZ
        Matrix _transformationMatrix;
        public Matrix Transformation
        {
            get { return _transformationMatrix; }
            set { _transformationMatrix = value; }
        }
        Matrix _translationMatrix;
        Matrix _scaleMatrix;
        Matrix _rotationMatrix;

        float alpha = 0;
        bool bIsAlphaSet = false;

        public Sphere(int nbRings, int nbSegments)
        {
            _transformationMatrix = Matrix.Identity;
            _vertexBuffer = null;
            _width = 0.0f;
            _height = 0.0f;
            _depth = 0.0f;
            _x = 0.0f;
            _y = 0.0f;
            _z = 0.0f;

            this._numberOfSegments = nbSegments;
            this._numberOfRings = nbRings;
            // Each ring holds one more vertex than it has segments, because the last column
            // repeats the first at the seam. For example, 2 rings and 3 segments give 3 rows of 4
            // vertices, which is 12 vertices.
            _verticesNumber = (nbRings+1) * (nbSegments+1);
            // Every band between two rings contributes a pair of indices per column. With 2 rings
            // and 3 segments that is 2 * 2 * 4 = 16 indices, and for a strip 16 - 2 = 14
            // triangles.
            _indicesNumber = 2 * nbRings * (nbSegments + 1);
            _polygonsNumber = _indicesNumber - 2;

            this._rotationMatrix = Matrix.Identity;
            this._translationMatrix = Matrix.Identity;
            this._scaleMatrix = Matrix.CreateScale(1.0f, 1.0f, 1.0f);
        }

        public void Load(GraphicsDevice device)
        {
            this._device = device;

            // Both initializers create GPU buffers on _device, so the device must be stored first.
            this.InitializeIndices();
            this.InitializeVertices();
        }

        short[] indices;
        VertexPositionNormalTexture[] vertices;
        private void InitializeIndices()
        {
            short index = 0;

            indices = new short[this._indicesNumber];

            int u, v;                                           //latitude, longitude
            int vcount = 0;                                     //counter
            int indiceCount = 0;

            // The last ring gets no indices. Each pair links a vertex to the one directly below it
            // in the next ring, and the bottom ring has nothing below it.
            for (u = 0; u < this._numberOfRings + 1; u++)
			{
				for (v = 0; v < this._numberOfSegments + 1; v++)
				{
                    if (u != this._numberOfRings)
                    {
						indices[indiceCount] = index;
						indiceCount++;
						// index equals u * (S + 1) + v, so adding S + 1 picks the same column one
						// ring lower; with S = 3, vertex 1 pairs with vertex 5.
						indices[indiceCount] = (short)(index + this._numberOfSegments + 1);
						indiceCount++;
                        index++;
                    }

                    vcount++;
				}
            }

            _indexBuffer = new IndexBuffer(_device, typeof(short), this._indicesNumber, BufferUsage.WriteOnly);
            _indexBuffer.SetData<short>(indices);
        }

        private void InitializeVertices()
        {
            vertices = new VertexPositionNormalTexture[(_numberOfSegments + 1) * (_numberOfRings + 1)];

            int i, j;                                           //latitude, longitude
            float x, y, z, d;
            // Rings step from the +Y pole (i = 0, y = 1) to the -Y pole (i = R, y = -1); d is the
            // ring's radius in the XZ plane.
            float ringAngle = MathHelper.Pi / this._numberOfRings;
            // Because j runs to S inclusive, the final column lands at 2π, the same position as j
            // = 0, which gives the seam its duplicate vertices.
            float segAngle = (2 * MathHelper.Pi) / this._numberOfSegments;

            int index = 0;

            for (i = 0; i < this._numberOfRings + 1; i++)
			{
                d = (float)Math.Sin(i * ringAngle);
                y = (float)Math.Cos(i * ringAngle);

				for (j = 0; j < this._numberOfSegments + 1; j++)
				{
                    x = d * (float)Math.Sin(j * segAngle);
                    z = d * (float)Math.Cos(j * segAngle);

                    VertexPositionNormalTexture vertex = new VertexPositionNormalTexture();
                    vertex.Position = new Vector3(x, y, z);
                    // Every position lies on the unit sphere, so the normal is the position
                    // itself; normalizing keeps it at unit length.
                    vertex.Normal = Vector3.Normalize(new Vector3(x, y, z));
                    vertex.TextureCoordinate = new Vector2(x, y);

                    vertices[index] = vertex;  
                    

                    index++;
				}
            }

            _vertexBuffer = new VertexBuffer(_device, typeof(VertexPositionNormalTexture), this._verticesNumber, BufferUsage.None);//verticesNumber = number of vertices
            _vertexBuffer.SetData<VertexPositionNormalTexture>(vertices);
            vertexDecl = new VertexDeclaration(_device, VertexPositionNormalTexture.VertexElements);
        }

        VertexDeclaration vertexDecl;

        public void Render()
        {
            _device.Vertices[0].SetSource(_vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
            _device.Indices = _indexBuffer;

            _device.VertexDeclaration = vertexDecl;
            // Relies on Load having run, because it binds the buffers and the declaration created
            // there.
            _device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, _verticesNumber, 0, _polygonsNumber);
        }

        public void SetRotation(float rotationX, float rotationY, float rotationZ)
        {
            _rotationX = rotationX;
            _rotationY = rotationY;
            _rotationZ = rotationZ;
            // Rotates about X, then Y, then Z, in XNA's row-vector order.
            _rotationMatrix = Matrix.CreateRotationX(rotationX) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationZ(rotationZ);
            UpdateTransformation();
        }


        public void SetAlpha(float in_alpha)
        {
            alpha = in_alpha;
            bIsAlphaSet = true;
        }

        public void SetSize(float X, float Y, float Z)
        {
            _width = X;
            _height = Z;
            _depth = Y;
            // The scale uses X, Y and Z as given, while Height reports Z and Depth reports Y.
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
            // Applies scale first, then rotation, then translation, so the sphere is sized and
            // turned about its own center before it moves to _x, _y, _z.
            _transformationMatrix = _scaleMatrix * _rotationMatrix * _translationMatrix;
        }

        public Vector3 GetCenter()
        {
            return new Vector3(X, Y, Z);
        }

        #region Dispose

        /// <summary>
        /// The finalizer path passes false, which releases nothing; GPU resources are freed only
        /// through Dispose().
        /// </summary>
        ~Sphere()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._vertexBuffer != null)
                {
                    this.vertices = null;
                    this._vertexBuffer.Dispose();
                }
                if (this._indexBuffer != null)
                {
                    this.indices = null;
                    this._indexBuffer.Dispose();
                }
                if (this.vertexDecl != null)
                {
                    this.vertexDecl.Dispose();
                }
                // Nulling the fields after disposal makes a repeated Dispose fail the null checks
                // above rather than dispose twice.
                this._indexBuffer = null;
                this._vertexBuffer = null;
                this.vertexDecl = null;
            }
        }

        #endregion

    }
}
