/*
 * Configures a particle system for bursts of sparks: up to 400 particles, each living 1.5 seconds,
 * launched with random velocities from -5 to 5 and pulled along -Z by gravity. LoadContentTexture
 * fills a static texture that every instance shares, loaded separately from the settings'
 * TextureName.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Peldaro.Particles
{
    public class ShipDamagedParticleSystem : ParticleSystem
    {
        static public Texture2D textureSpark;

        public ShipDamagedParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        public static void LoadContentTexture(Peldaro myGame)
        {
            textureSpark = myGame.Content.Load<Texture2D>("Images/" + "sparkmini_inversed");
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "sparkmini_inversed2";

            settings.MaxParticles = 400;

            settings.Duration = TimeSpan.FromMilliseconds(1500);

            settings.MinHorizontalVelocity = -5;
            settings.MaxHorizontalVelocity = 5;

            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;

            float wiggleX = random.Next(-1, 1);
            float wiggleY = random.Next(-1, 1);


            wiggleX /= 5;
            wiggleY /= 5;


            settings.Gravity = new Vector3(0f, 0f, -5); 
            settings.EndVelocity = 0.15f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // Start sizes range from 0.15 to 0.6 and end sizes from 0.2 to 0.9, so sparks tend to
            // grow as they age.
            settings.MinStartSize = 0.15f;
            settings.MaxStartSize = 0.6f;

            settings.MinEndSize = 0.2f;
            settings.MaxEndSize = 0.9f;
        }
    }
}
