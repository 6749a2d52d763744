using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Procedural_Graphics
{
    /// <summary>
    /// Wraps a 3D model with its own position, rotation and scale
    /// </summary>
    public class ModelPeldaro : IDisposable
    {
        /// <summary>
        /// Fields for the model and its transformation.
        /// </summary>
        Model model;
        Matrix _transformationMatrix;
        Matrix _translationMatrix;
        Matrix _scaleMatrix;
        Matrix _rotationMatrix;
        float _rotationX;
        float _rotationY;
        float _rotationZ;
        float _width;
        float _height;
        float _depth;
        float _x;
        float _y;
        float _z;
        Peldaro Game;


        /// <summary>
        /// Just the usual XYZ transformation stuff
        /// </summary>
        public Matrix Transformation
        {
            get { return _transformationMatrix; }
            set { _transformationMatrix = value; }
        }

        /// <summary>
        /// Constructor taking in the game and a model asset name
        /// </summary>
        /// <param name="in_game"></param>
        /// <param name="in_path"></param>
        public ModelPeldaro(Peldaro in_game, string in_path)
        {
            Game = in_game;
            model = in_game.Content.Load<Model>(in_path);

            //Initialize Matrices
            _transformationMatrix = Matrix.Identity;
            _rotationMatrix = Matrix.Identity;
            _translationMatrix = Matrix.Identity;
            // Unit scale and identity rotation and translation mean a model left unset draws at
            // the origin, facing its authored way, at asset size.
            _scaleMatrix = Matrix.CreateScale(1f, 1f, 1f);
        }



        /// <summary>
        /// Draw method
        /// </summary>
        public void Draw()
        {
            // Each mesh is placed by its parent bone's absolute transform, then by the one
            // Transformation matrix, so meshes on offset bones keep their places in the model.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * Transformation;
                    // View and projection are read from the shared camera on every draw, so a
                    // camera move shows up on the next frame without touching the model.
                    effect.View = Camera.Get().LookAtMatrix;
                    effect.Projection = Camera.Get().ProjectionMatrix;
                }

                mesh.Draw();
            }
        }


        /// <summary>
        /// Allows you to set rotation independently
        /// </summary>
        /// <param name="rotationX"></param>
        /// <param name="rotationY"></param>
        /// <param name="rotationZ"></param>
        public void SetRotation(float rotationX, float rotationY, float rotationZ)
        {
            _rotationX = rotationX;
            _rotationY = rotationY;
            _rotationZ = rotationZ;
            // XNA uses row vectors, so this applies the X rotation first, then Y, then Z; changing
            // the order of the product changes the final pose.
            _rotationMatrix = Matrix.CreateRotationX(rotationX) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationZ(rotationZ);
            UpdateTransformation();
        }

        /// <summary>
        /// Allows you to set size independently
        /// </summary>
        /// <param name="size"></param>
        public void SetSize(Vector3 size)
        {
            _width = size.X;
            // Height is taken from Z and depth from Y, the reverse of the scale call below; the
            // fields only record the values and are never read here.
            _height = size.Z;
            _depth = size.Y;
            _scaleMatrix = Matrix.CreateScale(size.X, size.Y, size.Z);
            UpdateTransformation();
        }

        /// <summary>
        /// Allows you to set size independently
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Z"></param>
        public void SetSize(float X, float Y, float Z)
        {
            _width = X;
            _height = Z;
            _depth = Y;
            _scaleMatrix = Matrix.CreateScale(X, Y, Z);
            UpdateTransformation();
        }

        /// <summary>
        /// Allows you to set position independently
        /// </summary>
        /// <param name="location"></param>
        public void SetPosition(Vector3 location)        
        {
            _x = location.X;
            _y = location.Y;
            _z = location.Z; 
            _translationMatrix = Matrix.CreateTranslation(location.X, location.Y, location.Z);
            UpdateTransformation();
        }

        /// <summary>
        /// Transformation
        /// </summary>
        private void UpdateTransformation()
        {
            // Scale, then rotate, then translate, so the model is sized and turned about its own
            // origin before moving; with translation first it would swing around the world origin
            // instead.
            _transformationMatrix = _scaleMatrix * _rotationMatrix * _translationMatrix;
        }

        #region IDisposable members
        /// <summary>
        /// The finalizer and Dispose both reach an empty Dispose(bool), so the loaded model is not
        /// released here; it stays owned by the content manager.
        /// </summary>
        ~ModelPeldaro() { Dispose(false); }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        #endregion
    }
}
