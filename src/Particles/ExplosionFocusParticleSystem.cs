/*
 * A particle system for a single-coloured burst: up to 150 particles thrown with horizontal and
 * vertical speeds between -1.25 and 1.25, each lasting 1.5 seconds and growing from 0.15–0.6 to
 * 0.2–0.9 in size. The Color property keeps the settings and the loaded shader's MinColor and
 * MaxColor in step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Peldaro.Particles
{
    public class ExplosionFocusParticleSystem : ParticleSystem
    {

        public static Texture2D textureSpark;

        public ExplosionFocusParticleSystem(Game game, ContentManager content, Color in_Color)
            : base(game, content)
        {
            Color = in_Color;
        }

        private Color _color;
        /// <summary>
        /// Setting Color updates the settings and, once the effect is loaded, the shader's colour
        /// parameters, so a change also reaches a running system.
        /// </summary>
        public Color Color 
        {
            get
            {
                return this._color;
            }
            set
            {
                _color = value;
                settings.MinColor = value;
                settings.MaxColor = value;

                if (particleEffect != null)
                {
                    particleEffect.Parameters["MinColor"]
                        .SetValue(value.ToVector4());
                    particleEffect.Parameters["MaxColor"]
                        .SetValue(value.ToVector4());
                }
            }
        }
         

        public static void LoadContentTexture(Peldaro myGame)
        {
            textureSpark=myGame.Content.Load<Texture2D>("Images/sparkmini_inversed2");
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {


            settings.TextureName = @"sparkmini_inversed2";

            settings.MaxParticles = 150;
            settings.Duration = TimeSpan.FromMilliseconds(1500);

            // Fait une explosion
            settings.MinHorizontalVelocity = -1.25f;
            settings.MaxHorizontalVelocity = 1.25f;
            settings.MinVerticalVelocity = -1.25f;
            settings.MaxVerticalVelocity = 1.25f;

            // Random.Next(-1, 1) excludes its upper bound, so each gravity component is -1 or 0,
            // giving -0.2 or 0 after the division by 5.
            float gravityX = random.Next(-1, 1);
            float gravityY = random.Next(-1, 1);
            gravityX /= 5.0f;
            gravityY /= 5.0f;

            settings.Gravity = new Vector3(gravityX, gravityY, 0);
            settings.EndVelocity = 0.15f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 0.15f;
            settings.MaxStartSize = 0.6f;            

            settings.MinEndSize = 0.2f;
            settings.MaxEndSize = 0.9f;

            // Equal minimum and maximum give every particle the same colour.
            settings.MinColor = Color;
            settings.MaxColor = Color;
        }
    }
}
