/*
 * Describes an eight-vertex box drawn with per-vertex colours through the shared world-space
 * primitive batch, using 36 indices, that is 12 triangles. The align mode chosen at construction
 * fixes where the vertices sit: a unit cube at a corner or centred, or a frustum that narrows to a
 * 0.06-wide face. Load must run before Render, the corner getters or any per-vertex colouring,
 * because only Load builds the vertex array. Each position, size or rotation setter rebuilds
 * Transformation as scale, then rotation, then translation, and Render uses it as the world
 * matrix.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Peldaro.Procedural_Graphics
{
    public class Cube : IDisposable
    {
        #region Variables

        // The graphics device.
        GraphicsDevice _device;

        // Dimensions
        float _width, _height, _depth;

        // Xyz position
        float _x, _y, _z;

        // Rotation in radians
        public float _rotationX, _rotationY, _rotationZ;

        // The final calculated transformation matrix
        Matrix _transformationMatrix;


        // A custom matrix.
        Matrix _translationMatrix;
        Matrix _scaleMatrix;
        /// <summary>
        /// Public, so callers can read it directly. Both SetRotation overloads replace it; the
        /// three-angle overload also records the angles in _rotationX, _rotationY and _rotationZ,
        /// while the Matrix overload leaves those unchanged.
        /// </summary>
        public Matrix _rotationMatrix;

        /// <summary>
        /// TransparentWhite until a colour is set; InitializeVertices paints all eight vertices
        /// with Color, so a colour set before Load still appears.
        /// </summary>
        Color _color = Color.TransparentWhite;
        Color _pointyColor = Color.TransparentWhite;
        Color _pointyReversedColor = Color.TransparentWhite;

        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;

                // Before Load the array is null and only the field is kept. After Load all eight
                // vertices are repainted, which overwrites earlier pointy colours, so set
                // PointyColor or PointyReversedColor after Color.
                if (vertices != null)
                    for (int i = 0; i < 8; i++)
                        vertices[i].Color = Color;
            }
        }
        public Color PointyColor
        {
            get { return _pointyColor; }
            set
            {
                _pointyColor = value;
                // Repaints vertices 1, 2, 4, 5, 6 and 7, leaving 0 and 3 alone. InitializeVertices
                // applies only Color, so a value set here before Load never reaches the vertices.
                if (vertices != null)
                {
                    vertices[1].Color = PointyColor;
                    vertices[2].Color = PointyColor;
                    vertices[4].Color = PointyColor;
                    vertices[5].Color = PointyColor;
                    vertices[6].Color = PointyColor;
                    vertices[7].Color = PointyColor;
                }
            }
        }

        public Color PointyReversedColor
        {
            get { return _pointyReversedColor; }
            set
            {
                _pointyReversedColor = value;
                // Repaints vertices 0, 3, 5 and 6; vertices 5 and 6 are shared with PointyColor,
                // so whichever of the two is set last wins there. As with PointyColor, this takes
                // effect only after Load.
                if (vertices != null)
                {
                    vertices[0].Color = PointyReversedColor;
                    vertices[3].Color = PointyReversedColor;
                    vertices[5].Color = PointyReversedColor;
                    vertices[6].Color = PointyReversedColor;
                }
            }
        }

        /// <summary>
        /// Selects the vertex layout built in InitializeVertices; CenteredAllAndPointy also changes
        /// the world matrix in Render, matching the extra rotation that the corner getters apply.
        /// </summary>
        public enum CubeAlignMode
        {
            Corner,
            CenteredFace,
            CenteredFaceAndPointy,
            CenteredFaceAndPointyInversed,
            CenteredAllAndPointy,
            Centered
        }
        // Custom transformation
        public Matrix Transformation
        {
            get { return _transformationMatrix; }
            set
            {
                // An assigned matrix lasts only until the next SetPosition, SetSize or SetRotation
                // call, which rebuilds it from the stored scale, rotation and translation.
                _transformationMatrix = value;
            }
        }

        // Getter methods
        public float Width { get { return _width; } }
        /// <summary>
        /// Height reports the Z size and Depth the Y size, following how SetSize stores them.
        /// </summary>
        public float Height { get { return _height; } }
        public float Depth { get { return _depth; } }
        public float X { get { return _x; } }
        public float Y { get { return _y; } }
        public float Z { get { return _z; } }
        #endregion
        #region Constructor

        // Creates a new cube.
        public Cube(CubeAlignMode mode)
        {
            // Start off from a zero position
            _transformationMatrix = Matrix.Identity;

            // Default size
            _width = 1;
            _height = 1;
            _depth = 1;

            // Default xyz
            _x = 0;
            _y = 0;
            _z = 0;

            _rotationMatrix = Matrix.Identity;
            _translationMatrix = Matrix.Identity;
            _scaleMatrix = Matrix.CreateScale(1, 1, 1);
            // Vertices are not built here; they wait for Load, which lays them out for this mode.
            myMode = mode;
        }
        #endregion

        /// <summary>
        /// Keeps the device and builds the vertex array; calling it again rebuilds the array and
        /// resets every vertex colour to Color.
        /// </summary>
        public void Load(GraphicsDevice device)
        {
            _device = device;
            InitializeVertices();
        }

        CubeAlignMode myMode;

        VertexPositionColor[] vertices;



        /// <summary>
        /// In every layout, vertices 0, 3, 5 and 6 form one face and 1, 2, 4 and 7 the opposite
        /// face; the index table and the pointy colour setters depend on this numbering.
        /// </summary>
        void InitializeVertices()
        {
            vertices = new VertexPositionColor[8];

            // Corner align
            if (myMode == CubeAlignMode.Corner)
            {
                vertices[0].Position = new Vector3(0, 0, 0);
                vertices[1].Position = new Vector3(0, 0, 1);
                vertices[2].Position = new Vector3(1, 0, 1);
                vertices[3].Position = new Vector3(1, 0, 0);

                vertices[4].Position = new Vector3(1, 1, 1);
                vertices[5].Position = new Vector3(1, 1, 0);
                vertices[6].Position = new Vector3(0, 1, 0);
                vertices[7].Position = new Vector3(0, 1, 1);
            }
            else if (myMode == CubeAlignMode.CenteredFace)
            {
                vertices[0].Position = new Vector3(-0.5f, -0.5f, 0);
                vertices[1].Position = new Vector3(-0.5f, -0.5f, 1);
                vertices[2].Position = new Vector3(0.5f, -0.5f, 1);
                vertices[3].Position = new Vector3(0.5f, -0.5f, 0);

                vertices[4].Position = new Vector3(0.5f, 0.5f, 1);
                vertices[5].Position = new Vector3(0.5f, 0.5f, 0);
                vertices[6].Position = new Vector3(-0.5f, 0.5f, 0);
                vertices[7].Position = new Vector3(-0.5f, 0.5f, 1);
            }
            else if (myMode == CubeAlignMode.CenteredFaceAndPointy)
            {
                // The z = 1 face shrinks to ±0.03, giving a frustum with a unit base at z = 0 and
                // a 0.06-wide face at z = 1.
                float pointySize = 0.03f;
                vertices[0].Position = new Vector3(-0.5f, -0.5f, 0);
                vertices[1].Position = new Vector3(-pointySize, -pointySize, 1);
                vertices[2].Position = new Vector3(pointySize, -pointySize, 1);
                vertices[3].Position = new Vector3(0.5f, -0.5f, 0);

                vertices[4].Position = new Vector3(pointySize, pointySize, 1);
                vertices[5].Position = new Vector3(0.5f, 0.5f, 0);
                vertices[6].Position = new Vector3(-0.5f, 0.5f, 0);
                vertices[7].Position = new Vector3(-pointySize, pointySize, 1);
            }
            else if (myMode == CubeAlignMode.CenteredFaceAndPointyInversed)
            {
                // Mirror of the previous layout: the narrow 0.06-wide face lies at z = 0 and the
                // unit face at z = 1.
                float pointySize = 0.03f;
                vertices[0].Position = new Vector3(-pointySize, -pointySize, 0);
                vertices[1].Position = new Vector3(-0.5f, -0.5f, 1);
                vertices[2].Position = new Vector3(0.5f, -0.5f, 1);
                vertices[3].Position = new Vector3(pointySize, -pointySize, 0);

                vertices[4].Position = new Vector3(0.5f, 0.5f, 1);
                vertices[5].Position = new Vector3(pointySize, pointySize, 0);
                vertices[6].Position = new Vector3(-pointySize, pointySize, 0);
                vertices[7].Position = new Vector3(-0.5f, 0.5f, 1);
            }
            else if (myMode == CubeAlignMode.CenteredAllAndPointy)
            {
                // Same shape as CenteredFaceAndPointy, but spanning z from -0.5 to 0.5 so the
                // shape's centre is the origin.
                float pointySize = 0.03f;
                vertices[0].Position = new Vector3(-0.5f, -0.5f, -0.5f);
                vertices[1].Position = new Vector3(-pointySize, -pointySize, 0.5f);
                vertices[2].Position = new Vector3(pointySize, -pointySize, 0.5f);
                vertices[3].Position = new Vector3(0.5f, -0.5f, -0.5f);

                vertices[4].Position = new Vector3(pointySize, pointySize, 0.5f);
                vertices[5].Position = new Vector3(0.5f, 0.5f, -0.5f);
                vertices[6].Position = new Vector3(-0.5f, 0.5f, -0.5f);
                vertices[7].Position = new Vector3(-pointySize, pointySize, 0.5f);
            }
            else if (myMode == CubeAlignMode.Centered)
            {
                vertices[0].Position = new Vector3(-0.5f, -0.5f, -0.5f);
                vertices[1].Position = new Vector3(-0.5f, -0.5f, 0.5f);
                vertices[2].Position = new Vector3(0.5f, -0.5f, 0.5f);
                vertices[3].Position = new Vector3(0.5f, -0.5f, -0.5f);

                vertices[4].Position = new Vector3(0.5f, 0.5f, 0.5f);
                vertices[5].Position = new Vector3(0.5f, 0.5f, -0.5f);
                vertices[6].Position = new Vector3(-0.5f, 0.5f, -0.5f);
                vertices[7].Position = new Vector3(-0.5f, 0.5f, 0.5f);
            }
           
            for (int i = 0; i < 8; i++)
            {
                vertices[i].Color = Color;
            }
        }

        /// <summary>
        /// Two triangles for each of the six faces, 36 indices in all; Render reads exactly 36.
        /// </summary>
        static short[] indices =  
        {
            0, 1, 2, // Front
                    0, 2, 3,
                    3, 2, 4, // Right
                    3, 4, 5,
                    5, 4, 7, // Back
                    5, 7, 6,
                    6, 7, 1, // Left
                    6, 1, 0,
                    6, 0, 3, // Top
                    6, 3, 5,
                    1, 7, 4, // Bottom
                    1, 4, 2
        };


        public void Render()
        {
            // In CenteredAllAndPointy the model is first rotated -π/2 about X, which turns its +Z
            // axis onto +Y before Transformation applies. For example, the narrow-face corner
            // (-0.03, -0.03, 0.5) becomes (-0.03, 0.5, 0.03).
            if (myMode == CubeAlignMode.CenteredAllAndPointy)
                Tools.PrimitiveBatch.primitiveBatchWorldCoord.basicEffect.World = Matrix.CreateRotationX(-MathHelper.PiOver2) * Transformation;
            else
                Tools.PrimitiveBatch.primitiveBatchWorldCoord.basicEffect.World = Transformation;
            // Each triangle's vertices are fed in index order between Begin and End; colours are
            // read from the array at draw time, so colour changes show on the next Render.
            Tools.PrimitiveBatch.primitiveBatchWorldCoord.Begin(PrimitiveType.TriangleList);


            for (int i = 0; i < 36; i++)
            {
                Tools.PrimitiveBatch.primitiveBatchWorldCoord.AddVertex(vertices[indices[i]].Position, vertices[indices[i]].Color);
            }
            Tools.PrimitiveBatch.primitiveBatchWorldCoord.End();
        }

        /// <summary>
        /// Returns vertex 1 in world space with the same extra X rotation that Render applies in
        /// CenteredAllAndPointy, so in that mode it matches where the vertex is drawn. In the
        /// pointy layouts, vertex 1 is a corner of the narrow face.
        /// </summary>
        public Vector3 getPointyPart()
        {
            return Vector3.Transform(vertices[1].Position, Matrix.CreateRotationX(-MathHelper.PiOver2) * Transformation);
        }

        /// <summary>
        /// Vertices 0 and 3 are the two wide-face corners with negative local Y, transformed the
        /// same way as in getPointyPart.
        /// </summary>
        public Vector3 getBottomLeft()
        {
            return Vector3.Transform(vertices[0].Position, Matrix.CreateRotationX(-MathHelper.PiOver2) * Transformation);
        }

        public Vector3 getBottomRight()
        {
            return Vector3.Transform(vertices[3].Position, Matrix.CreateRotationX(-MathHelper.PiOver2) * Transformation);
        }
        #region Setter methods

        // Customise rotation
        public void SetRotation(float rotationX, float rotationY, float rotationZ)
        {
            _rotationX = rotationX;
            _rotationY = rotationY;
            _rotationZ = rotationZ;
            // XNA multiplies row vectors, so the X rotation applies first, then Y, then Z.
            _rotationMatrix = Matrix.CreateRotationX(rotationX) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationZ(rotationZ);

            UpdateTransformation();
        }

        // Customise rotation
        public void SetRotation(Matrix in_matrix)
        {
            _rotationMatrix = in_matrix;
            UpdateTransformation();
        }

        public void SetRotationFromLookAt(Vector3 pos, Vector3 posPointed)
        {
            // Derives angles that turn the local +Z axis toward posPointed: pitch is forward's
            // angle from +Z, and heading is its bearing in XY. Example: a target along +X gives
            // forward (1, 0, 0), pitch atan2(1, 0) = π/2 and heading 0, and rotating +Z by π/2
            // about Y yields (1, 0, 0).
            Vector3 forward = Vector3.Normalize(posPointed - pos);
            // Translated version of the situation for easier computation
            Vector2 forwardXY = new Vector2(forward.X, forward.Y);

            float length = forwardXY.Length();

            float cosinus = forward.X;
            float sinus = forward.Y;

            float pitch = (float)Math.Atan2(length, forward.Z);
            float heading = (float)Math.Atan2(sinus, cosinus);
            SetRotation(0, pitch, heading);
        }

        // Customise size
        public void SetSize(Vector3 size)
        {
            // Width takes X, but Height takes Z and Depth takes Y; the scale matrix itself keeps
            // the X, Y, Z order.
            _width = size.X;
            _height = size.Z;
            _depth = size.Y;
            _scaleMatrix = Matrix.CreateScale(size.X, size.Y, size.Z);
            UpdateTransformation();
        }

        // Customise size
        public void SetSize(float X, float Y, float Z)
        {
            _width = X;
            _height = Z;
            _depth = Y;
            _scaleMatrix = Matrix.CreateScale(X, Y, Z);
            UpdateTransformation();
        }

        // Customise position
        public void SetPosition(Vector3 location)
        {
            _x = location.X;
            _y = location.Y;
            _z = location.Z;
            _translationMatrix = Matrix.CreateTranslation(location.X, location.Y, location.Z);

            UpdateTransformation();
        }
        #endregion

        // Multiples the matrices and stores it
        void UpdateTransformation()
        {
            // Scale, then rotation, then translation: the shape is sized and turned about its
            // local origin before it is moved, so in a CenteredFace layout it pivots around the
            // centre of its base face.
            _transformationMatrix = _scaleMatrix * _rotationMatrix * _translationMatrix;
        }

        #region IDisposable Members

        /// <summary>
        /// The finalizer passes false; Dispose() passes true and then calls GC.SuppressFinalize, so
        /// the finalizer does not run again afterwards.
        /// </summary>
        ~Cube()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Does nothing in this class; an override receives true from Dispose() and false from the
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
