/*
 * Sets up particles for the ship's shadow zone: up to 400 small sparks that live 1.5 seconds each.
 * They drift at random speeds along X and Y, spin, grow and range between white and black.
 * LoadContentTexture fills a shared static texture from its own asset, while InitializeSettings
 * names the sparkmini texture for the base system.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace Peldaro.Particles
{
    /// <summary>
    /// Particle system matching the shadow zone of the ship.
    /// </summary>
    public class ShipShadowsParticleSystem : ParticleSystem
    {
        public static Texture2D textureSpark;

        public ShipShadowsParticleSystem(Game game, ContentManager content) : base(game, content)
        { 
        }

        public static void LoadContentTexture(Peldaro myGame)
        {
            textureSpark = myGame.Content.Load<Texture2D>("Images/sparkmini_inversed");
        }

        /// <summary>
        /// Sets the particle settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            float minVelocity = -1.25f;
            float maxVelocity = 1.25f;
            settings.TextureName = "sparkmini";

            settings.MaxParticles = 400;

            settings.Duration = TimeSpan.FromMilliseconds(1500);

            settings.MinHorizontalVelocity = minVelocity;
            settings.MaxHorizontalVelocity = maxVelocity;

            settings.MinVerticalVelocity = minVelocity;
            settings.MaxVerticalVelocity = maxVelocity;

            // Random.Next excludes its upper bound, so each value is -1 or 0. After the division
            // by 5, each gravity axis is -0.2 or 0, chosen once per system.
            float gravityX = random.Next(-1, 1);
            float gravityY = random.Next(-1, 1);
            gravityX = gravityX / 5;
            gravityY = gravityY / 5;

            settings.Gravity = new Vector3(gravityX, gravityY, 0);

            settings.EndVelocity = .15f;

            settings.MinRotateSpeed = -1f;
            settings.MaxRotateSpeed = 1f;

            // All sizes are scaled by 2.5: particles start between 0.375 and 1.5 and end between
            // 0.5 and 2.25.
            float fsSizeFactor = 2.5f;
            settings.MinStartSize = .15f * fsSizeFactor;
            settings.MaxStartSize = .6f * fsSizeFactor;

            settings.MinEndSize = .20f * fsSizeFactor;
            settings.MaxEndSize = .9f * fsSizeFactor;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.Black;
        }
    }
}
