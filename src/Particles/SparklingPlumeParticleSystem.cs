/*
 * Configures a short-lived spark particle system in which every particle shares one tint. The
 * Color property writes the tint into both ends of the settings' color range. Once the particle
 * effect exists, it also writes the tint into the effect's MinColor and MaxColor parameters, so
 * the color can change on a live system.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Peldaro.Particles
{
    /// <summary>
    /// Sparkling plume particle system.
    /// </summary>
    public class SparklingPlumeParticleSystem : ParticleSystem
    {

        /// <summary>
        /// Static, so the one texture loaded by LoadContentTexture is shared by every instance.
        /// </summary>
        static public Texture2D textureSpark;
        
        private Color _color;
        
        #region Properties
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                settings.MinColor = value;
                settings.MaxColor = value;
                // While particleEffect is still null, only the settings change.
                if (particleEffect != null)
                {
                    particleEffect.Parameters["MinColor"].SetValue(value.ToVector4());
                    particleEffect.Parameters["MaxColor"].SetValue(value.ToVector4());
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SparklingPlumeParticleSystem"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="content">The content.</param>
        public SparklingPlumeParticleSystem(Game game, ContentManager content, Color colorOverlay)
            : base(game, content)
        {
            Color = colorOverlay;
        }

        static public void LoadContentTexture( Peldaro myGame)
        {
            textureSpark = myGame.Content.Load<Texture2D>("Images/spark_white");
        }

        /// <summary>
        /// Initializes the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "spark_white";
            settings.MaxParticles = 50;

            settings.Duration = TimeSpan.FromMilliseconds(500);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 2;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 2;

            // Random.Next(-1, 1) excludes its upper bound, so x and y are each -1 or 0. After
            // dividing by 5, gravity is one of (0,0), (-0.2,0), (0,-0.2) or (-0.2,-0.2), chosen
            // once each time the settings are initialized.
            float x = random.Next(-1, 1);
            float y = random.Next(-1, 1);

            x /= 5.0f;
            y /= 5.0f;

            settings.Gravity = new Vector3(x, y, 0);
            settings.EndVelocity = 0.15f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 0.3f;
            settings.MaxStartSize = 0.5f;

            settings.MinEndSize = 0.3f;
            settings.MaxEndSize = 0.9f;


            // Copies whatever Color holds at this point; setting Color later overwrites both ends
            // of the range.
            settings.MinColor = this.Color;
            settings.MaxColor = this.Color;
        }
    }
}
