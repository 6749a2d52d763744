// Stand-in for XNA 3.1: Vector4, a mutable 4D vector (used for colours).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the scalar-first product is defined here; XNA 3.1's Vector4 also has
    /// Vector4-times-scalar, division and == operators, so code that uses those would not compile
    /// against this stub.
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public float Length() => MathF.Sqrt(X * X + Y * Y + Z * Z + W * W);

        public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W);
        public static Vector4 operator *(float s, Vector4 v) => new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s);
    }
}
