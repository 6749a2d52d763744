/*
 * Configures a slow, long-lived particle trail whose tint range comes from the two colours given
 * to the constructor. It allows up to 550 particles, each living 2.2 seconds, with velocities
 * within ±0.6. As with the damage sparks, LoadContentTexture fills a static texture that every
 * instance shares.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Peldaro.Particles
{
    public class ShipTrailParticle : ParticleSystem
    {
        static public Texture2D textureSpark;
        /// <summary>
        /// Lower and upper tint bounds, copied into MinColor and MaxColor whenever
        /// InitializeSettings runs.
        /// </summary>
        Color trailMin;
        Color trailMax;

        public ShipTrailParticle(Game game, ContentManager content, Color trailColorMin, Color trailColorMax)
            : base(game, content)
        {
            trailMin = trailColorMin;
            trailMax = trailColorMax;
        }

        public static void LoadContentTexture(Peldaro myGame)
        {
            textureSpark = myGame.Content.Load<Texture2D>("Images/" + "sparkmini_inversed");
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {

            settings.TextureName = "sparkmini";

            settings.MaxParticles = 550;

            settings.Duration = TimeSpan.FromMilliseconds(2200);

            settings.MinHorizontalVelocity = -0.6f;
            settings.MaxHorizontalVelocity = 0.6f;

            settings.MinVerticalVelocity = -0.6f;
            settings.MaxVerticalVelocity = 0.6f;

            float wiggleX = random.Next(-1, 1);
            float wiggleY = random.Next(-1, 1);


            wiggleX /= 8;
            wiggleY /= 8;


                // Gravity has no Z part, so the drift stays in the XY plane. Its X and Y come from
                // a whole number returned by random.Next and divided by 8, giving each system only
                // a small sideways push.
                settings.Gravity = new Vector3(wiggleX, wiggleY, 0); 

            settings.EndVelocity = 0.15f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // sizeFactor scales every size: start sizes become 0.375–1.0 and end sizes 0.75–2.5.
            float sizeFactor = 2.5f;

            settings.MinStartSize = 0.15f * sizeFactor;
            settings.MaxStartSize = 0.4f * sizeFactor;

            settings.MinEndSize = 0.3f * sizeFactor;
            settings.MaxEndSize = 1f * sizeFactor;

            settings.MinColor = trailMin;
            settings.MaxColor = trailMax;
        }
    }
}
