using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Peldaro.Particles
{
    /// <summary>
    /// Vertex layout for particles; the field order must match the offsets in VertexElements.
    /// </summary>
    struct ParticleVertex
    {
        #region Declaration Section


        /// <summary>
        /// Stores the starting position of the particle.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Stores the starting velocity of the particle.
        /// </summary>
        public Vector3 Velocity;

        /// <summary>
        /// Four random values, used to make each particle look slightly different.
        /// </summary>
        public Color Random;

        /// <summary>
        /// The age of the particle, in seconds.
        /// </summary>
        public float Time;

        /// <summary>
        /// 12 bytes position, 12 velocity, 4 colour and 4 time add up to 32; change this together
        /// with any field.
        /// </summary>
        public const int SizeInBytes = 32;

        /// <summary>
        /// The vertex element collection.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement( 0, 0,  VertexElementFormat.Vector3, VertexElementMethod.Default,  VertexElementUsage.Position, 0),
            new VertexElement( 0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal,   0),
            new VertexElement( 0, 24, VertexElementFormat.Color, VertexElementMethod.Default,   VertexElementUsage.Color,  0),
            new VertexElement( 0, 28, VertexElementFormat.Single, VertexElementMethod.Default,      VertexElementUsage.TextureCoordinate,  0)
        };
        #endregion Declaration Section

    }
}
