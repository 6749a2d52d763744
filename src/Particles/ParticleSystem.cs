using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Particles
{
    /// <summary>
    /// Base of every particle emitter. A subclass fills the settings in InitializeSettings, which
    /// runs when the system is added to Game.Components; AddParticle then emits particles that live
    /// settings.Duration, at most settings.MaxParticles at once. The particle effect moves them by
    /// Gravity and EndVelocity and fades their size and colour over their age.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        /// <summary>
        /// Shared by every system, so InitializeSettings can draw random values from it.
        /// </summary>
        protected static Random random = new Random();

        /// <summary>
        /// Already there while a subclass constructor runs, so it can set colours on it.
        /// </summary>
        protected ParticleSettings settings = new ParticleSettings();

        /// <summary>
        /// This system's own copy of the particle effect, so a colour change reaches only this
        /// system. Null until the content is loaded.
        /// </summary>
        protected Effect particleEffect;

        ContentManager content;
        Texture2D texture;
        VertexDeclaration vertexDeclaration;
        List<ParticleVertex> particles = new List<ParticleVertex>();
        Matrix view = Matrix.Identity;
        Matrix projection = Matrix.Identity;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        public override void Initialize()
        {
            InitializeSettings(settings);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            particleEffect = content.Load<Effect>("PostProcess/ParticleEffect").Clone(GraphicsDevice);
            texture = content.Load<Texture2D>("Images/" + settings.TextureName);
            vertexDeclaration = new VertexDeclaration(GraphicsDevice, ParticleVertex.VertexElements);

            particleEffect.Parameters["Duration"].SetValue((float)settings.Duration.TotalSeconds);
            particleEffect.Parameters["Gravity"].SetValue(new Vector4(settings.Gravity.X, settings.Gravity.Y, settings.Gravity.Z, 0));
            particleEffect.Parameters["EndVelocity"].SetValue(settings.EndVelocity);
            particleEffect.Parameters["MinColor"].SetValue(settings.MinColor.ToVector4());
            particleEffect.Parameters["MaxColor"].SetValue(settings.MaxColor.ToVector4());
            particleEffect.Parameters["RotateSpeed"].SetValue(new Vector4(settings.MinRotateSpeed, settings.MaxRotateSpeed, 0, 0));
            particleEffect.Parameters["StartSize"].SetValue(new Vector4(settings.MinStartSize, settings.MaxStartSize, 0, 0));
            particleEffect.Parameters["EndSize"].SetValue(new Vector4(settings.MinEndSize, settings.MaxEndSize, 0, 0));
            particleEffect.Parameters["Texture"].SetValue(texture);
        }

        /// <summary>
        /// Emits one particle at position, with the emitter's velocity plus a random velocity
        /// within the settings' horizontal (X) and vertical (Y) ranges. It is dropped when
        /// MaxParticles are already alive.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particles.Count >= settings.MaxParticles)
                return;

            ParticleVertex particle = new ParticleVertex();
            particle.Position = position;
            particle.Velocity = velocity + new Vector3(
                RandomBetween(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity),
                RandomBetween(settings.MinVerticalVelocity, settings.MaxVerticalVelocity),
                0);
            particle.Random = new Color((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
            particle.Time = 0;
            particles.Add(particle);
        }

        static float RandomBetween(float min, float max)
        {
            return min + (max - min) * (float)random.NextDouble();
        }

        /// <summary>
        /// Camera the next Draw uses.
        /// </summary>
        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Ages every particle and retires those older than Duration.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < particles.Count; ++i)
            {
                ParticleVertex particle = particles[i];
                particle.Time += elapsed;
                particles[i] = particle;
            }
            particles.RemoveAll(particle => particle.Time >= settings.Duration.TotalSeconds);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (particles.Count == 0)
                return;

            particleEffect.Parameters["View"].SetValue(view);
            particleEffect.Parameters["Projection"].SetValue(projection);
            particleEffect.Parameters["ViewportHeight"].SetValue(GraphicsDevice.Viewport.Height);

            GraphicsDevice.VertexDeclaration = vertexDeclaration;
            GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            particleEffect.Begin();
            foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, particles.ToArray(), 0, particles.Count);
                pass.End();
            }
            particleEffect.End();

            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        /// <summary>
        /// A disposed system leaves Game.Components, so it is no longer updated or drawn.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Game.Components.Remove(this);
            base.Dispose(disposing);
        }
    }
}
