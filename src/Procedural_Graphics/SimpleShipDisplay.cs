using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Procedural_Graphics
{
    /// <summary>
    /// The spaceShip type entity. Draws itself in 3D. Handles all graphical tricks :
    /// Turning, rotating...
    /// </summary>
    public class SimpleShipDisplay : IDisposable
    {
        public Cube SpaceShipDisplay;
        public BasicEffect basicSpaceShipEffect;

        private Color _Color;
        public Color Color
        {
            get { return (_Color); }
            set { _Color = value; SpaceShipDisplay.Color = value; }
        }

        private GraphicsDeviceManager _graphics;

        #region Constructor


        /// <summary>
        /// Sets the colour to white before building the cube, which copies that colour at creation.
        /// </summary>
        public SimpleShipDisplay(Peldaro in_game)
        {
            this._graphics = in_game.graphics;
            _Color = Color.White;

            // The cube is built with the class colour already set, so it starts white; a later
            // change to Color recolours the cube.
            SpaceShipDisplay = new Cube(Cube.CubeAlignMode.CenteredAllAndPointy);
            SpaceShipDisplay.Color = Color;
            // Load needs the device, so the constructor can only run once the game's graphics
            // device exists.
            SpaceShipDisplay.Load(_graphics.GraphicsDevice);
        }

        #endregion

        #region Main Functions

        public void SetRotation(float rotX, float rotY, float rotZ)
        {
            SpaceShipDisplay.SetRotation(rotX, rotY, rotZ);
        }

        public void SetPosition(Vector3 pos)
        {
            SpaceShipDisplay.SetPosition(pos);
        }

        public void SetSize(Vector3 size)
        {
            SpaceShipDisplay.SetSize(size);
        }

        public void Draw()
        {
            SpaceShipDisplay.Render();
        }

        /// <summary>
        /// Empty on purpose: all transforms are pushed to the cube through the setters, so nothing
        /// changes per frame.
        /// </summary>
        public void Update(GameTime elapsedTime)
        {
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Destructor called by Garbage collector.
        /// DO NOT call in sequence (elapsedTime) : try so would force Dispose(true) that releases managed resources
        /// as well as unmanaged
        /// </summary>
        ~SimpleShipDisplay()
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
            // Only an explicit Dispose releases the cube; from the finalizer the cube may already
            // be collected, so it is left alone.
            if (disposing)
            {
                if (SpaceShipDisplay != null)
                {
                    SpaceShipDisplay.Dispose();
                }

                // Cleared after release so a second Dispose call skips the cube instead of
                // disposing it twice.
                SpaceShipDisplay = null;
            }
        }

        #endregion
    }

}
