/*
 * Configures a particle system for short-lived sparks of a single colour that stay where they are
 * emitted and grow over their lifetime. Its Color property keeps the settings and, once it exists,
 * the effect's colour parameters in step, so the colour can change after creation. The spark
 * texture is loaded separately into a static field by LoadContentTexture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Particles
{
    public class FocusingParticleSystem : ParticleSystem
    {
        public static Texture2D textureSpark;

        /// <summary>
        /// Setting the colour writes both MinColor and MaxColor, so every particle gets exactly
        /// this colour with no random variation.
        /// </summary>
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                settings.MinColor = value;
                settings.MaxColor = value;
                // The effect may not exist yet, so the shader parameters are updated only once it
                // has been created.
                if (particleEffect != null) {
                    particleEffect.Parameters["MinColor"].SetValue(value.ToVector4());
                    particleEffect.Parameters["MaxColor"].SetValue(value.ToVector4());
                }
            }
        }
        Color _color;
		
		public FocusingParticleSystem(Game game, ContentManager content, Color in_Color)
			: base(game, content)
		{
			Color = in_Color;
		}
		
		public static void LoadContentTexture(Peldaro myGame)
		{
			textureSpark = myGame.Content.Load<Texture2D>("Images/spark_white");
		}

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "spark_white";

            // Up to 400 particles, each living 500 ms.
            settings.MaxParticles = 400;

            settings.Duration = TimeSpan.FromMilliseconds(500);

            // All velocities and gravity are zero, so sparks stay at their emission point apart
            // from the EndVelocity factor.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.Gravity = Vector3.Zero;

            settings.EndVelocity = .15f;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Start size lies between 0.5 and 1.0 and end size between 1.15 and 1.75, so each
            // spark grows as it fades.
            settings.MinStartSize = 0.50f;
            settings.MaxStartSize = 1.00f;

            settings.MinEndSize = 1.15f;
            settings.MaxEndSize = 1.75f;

            settings.MinColor = Color;
            settings.MaxColor = Color;
        }
    }
}
