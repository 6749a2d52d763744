/*
 * Creates an enemy that adds a translucent maroon sphere on top of the EnnemyBasic drawing, with a
 * StupidBlueAI aimed at the given target. The sphere follows the object because SetPosition and
 * SetSize pass their values on to it. Draw renders the sphere with one BasicEffect that every
 * instance shares, built by initEffect during the first construction. Dispose releases only this
 * instance's sphere, so the shared effect stays alive for later instances.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

// Custom
using Peldaro.AI;
using Peldaro.Gameplay;
using Peldaro.Tools;
using Peldaro.Procedural_Graphics;


namespace Peldaro.Ennemies
{
	public class EnnemyStupidBlue : EnnemyBasic
	{
        /// <summary>
        /// Shared by every instance. It stays null until the first constructor runs, and Draw skips
        /// the sphere while it is null.
        /// </summary>
        public static BasicEffect basicStupidBlueEffect = null;
        private static bool isInit = false;
        private Sphere blueStupidSphere = null; // La sphere laser
        Vector3 SizeV3 = Vector3.Zero;

        Vector3 offsetToSeeDisplay = new Vector3(0.0f, 0.0f, 0.5f);

        public EnnemyStupidBlue(Peldaro in_game, Vector3 in_pos, Vector2 in_size, GameplayObject2D in_target): 
			base(in_game, in_pos, in_size)
		{
            // The static flag means the effect is built once per process, on the graphics device
            // of the first game passed in; later instances reuse it.
            if (!isInit)
            {
                initEffect(in_game.graphics);
                isInit = true;
            }


            blueStupidSphere = new Sphere(5, 5);
            blueStupidSphere.Color = Color.Maroon;
            blueStupidSphere.Load(in_game.graphics.GraphicsDevice);

            // The AI is given this object and the target, and one physics body matching the
            // current position and size is registered in myPhysics.
            this.AI = new StupidBlueAI(this, in_target);

            // Physic Objects
            this.myPhysics = new List<PhysicObject2D>();
			PhysicObject2D currentPhysic = new PhysicObject2D(this.Game, this.GetPosition(), this.GetSize(), this);
			this.myPhysics.Add(currentPhysic);

            Speed = 8.888889E-07f;

            // Now that the sphere exists, setting size and position again runs the overrides
            // below, which size and place the sphere to match this object.
            this.SetSize(GetSize());
            this.SetPosition(GetPosition());
            // This then replaces that size by dividing every axis by √3, so a 2×2 object gives a
            // sphere of about 1.155×1.155×0.058. A later SetSize call sets the undivided size
            // instead.
            blueStupidSphere.SetSize(new Vector3(this.GetSize(), 0.1f) / (float)System.Math.Sqrt(3));

        }
        public override void Draw()
        {
            base.Draw();
            if (basicStupidBlueEffect != null)
            {
                basicStupidBlueEffect.World = blueStupidSphere.Transformation;
                basicStupidBlueEffect.View = Camera.Get().LookAtMatrix;
                basicStupidBlueEffect.Projection = Camera.Get().ProjectionMatrix;

                // Render state
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                // Depth writes are turned off so the 0.6-alpha sphere blends over what lies behind
                // it without hiding objects drawn after it. Both states are restored after the
                // passes so later draws are unaffected.
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

                basicStupidBlueEffect.Begin();

                foreach (EffectPass pass in basicStupidBlueEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    blueStupidSphere.Render();
                    pass.End();
                }

                basicStupidBlueEffect.End();

                // Reset render state
                Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }
        }
        public override bool Update(GameTime elapsedTime)
        {
            return base.Update(elapsedTime);
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);
            if (blueStupidSphere != null)
            {
                // The sphere sits at the object's centre shifted by 0.5 on Z. The null check
                // covers calls made before the constructor creates the sphere and after Dispose
                // clears it.
                blueStupidSphere.SetPosition(this.GetCenter() + offsetToSeeDisplay);
            }
        }
        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
            if (blueStupidSphere != null)
            {
                // Depth stays at 0.1 whatever the 2D size.
                blueStupidSphere.SetSize(new Vector3(newSize.X, newSize.Y, 0.1f));
            }
        }
        // Pour prevenir les memory leaks
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Only the sphere is released here; the static effect is kept for other instances.
                blueStupidSphere.Dispose();
                blueStupidSphere = null;
            }
        }
        private static void initEffect(GraphicsDeviceManager in_graphics)
        {
            basicStupidBlueEffect = new BasicEffect(in_graphics.GraphicsDevice, null);
            basicStupidBlueEffect.EnableDefaultLighting();
            basicStupidBlueEffect.LightingEnabled = true;
            basicStupidBlueEffect.DiffuseColor = Color.Maroon.ToVector3();
            basicStupidBlueEffect.SpecularColor = Color.Maroon.ToVector3();
            basicStupidBlueEffect.SpecularPower = 1f;

            basicStupidBlueEffect.DirectionalLight0.Enabled = true;
            basicStupidBlueEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
            basicStupidBlueEffect.DirectionalLight0.SpecularColor = Color.White.ToVector3();

            basicStupidBlueEffect.DirectionalLight1.Enabled = true;

            basicStupidBlueEffect.Alpha = 0.6f;

            basicStupidBlueEffect.CommitChanges();
        }
	}
}
