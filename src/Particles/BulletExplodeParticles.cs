/*
 * Sets up the spark burst for bullet impacts: up to 400 white sparks that each last 500 ms. They
 * start with random velocity within ±5 on both axes, slow to 15% of that, spin, fall along -Z, and
 * grow from 0.3–0.55 to 0.7–1.5 in size.
 */
using Peldaro.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Peldaro.Particles
{
    public class BulletExplodeParticles : ParticleSystem
    {
        public static Texture2D textureSpark = null;


        public BulletExplodeParticles(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
			settings.TextureName = "spark_white";

			settings.MaxParticles = 400;

			settings.Duration = TimeSpan.FromMilliseconds(500);

			settings.MinHorizontalVelocity = -5;
			settings.MaxHorizontalVelocity = 5;

			settings.MinVerticalVelocity = -5;
			settings.MaxVerticalVelocity = 5;

			// Random.Next excludes its upper bound, so gx and gy are -1 or 0, then -0.2 or 0 after
			// scaling.
			float gx = random.Next(-1, 1);
			float gy = random.Next(-1, 1);
			gx /= 5.0f;
			gy /= 5.0f;
			settings.Gravity = new Vector3(0, 0, -5);
			settings.EndVelocity = 0.15f;

			settings.MinRotateSpeed = -2;
			settings.MaxRotateSpeed = 2;

			settings.MinStartSize = 0.3f;
			settings.MaxStartSize = 0.55f;

			settings.MinEndSize = 0.7f;
			settings.MaxEndSize = 1.5f;
        }
    }
}
