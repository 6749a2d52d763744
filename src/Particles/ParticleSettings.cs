using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Particles
{
    /// <summary>
    /// What a particle system's InitializeSettings fills in: how many particles live at once, how
    /// long each lives, and the ranges each new particle's velocity, rotation, size and colour are
    /// drawn from.
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>
        /// Name of the particle texture, loaded from Images/.
        /// </summary>
        public string TextureName;

        /// <summary>
        /// Most particles alive at once; AddParticle drops new ones past it.
        /// </summary>
        public int MaxParticles;

        /// <summary>
        /// How long each particle lives before it is retired.
        /// </summary>
        public TimeSpan Duration;

        /// <summary>
        /// Range of the random velocity added along X to the emitter's velocity.
        /// </summary>
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;

        /// <summary>
        /// Range of the random velocity added along Y to the emitter's velocity.
        /// </summary>
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        /// <summary>
        /// Constant acceleration applied to every particle.
        /// </summary>
        public Vector3 Gravity;

        /// <summary>
        /// Share of its starting velocity a particle keeps at the end of its life.
        /// </summary>
        public float EndVelocity;

        /// <summary>
        /// Range of each particle's rotation speed, in radians per second.
        /// </summary>
        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        /// <summary>
        /// Ranges of each particle's size when born and when it dies.
        /// </summary>
        public float MinStartSize;
        public float MaxStartSize;
        public float MinEndSize;
        public float MaxEndSize;

        /// <summary>
        /// Each particle's colour lies between these two; white unless a system sets them.
        /// </summary>
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
    }
}
