// Stand-in for XNA 3.1: Vector3, a mutable 3D vector (right-handed, row vectors: v * M).
using System;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float value) { X = value; Y = value; Z = value; }
        public Vector3(Vector2 xy, float z) { X = xy.X; Y = xy.Y; Z = z; }
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        internal Vector3(Num.Vector3 v) { X = v.X; Y = v.Y; Z = v.Z; }
        internal Num.Vector3 ToNumerics() => new Num.Vector3(X, Y, Z);

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);
        public static Vector3 One => new Vector3(1f, 1f, 1f);
        public static Vector3 UnitX => new Vector3(1f, 0f, 0f);
        public static Vector3 UnitY => new Vector3(0f, 1f, 0f);
        public static Vector3 UnitZ => new Vector3(0f, 0f, 1f);
        public static Vector3 Backward => new Vector3(0f, 0f, 1f);

        public float Length() => MathF.Sqrt(X * X + Y * Y + Z * Z);

        public void Normalize() => this = Normalize(this);

        public static Vector3 Normalize(Vector3 v) => v / v.Length();

        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static void Reflect(ref Vector3 vector, ref Vector3 normal, out Vector3 result) =>
            result = vector - 2f * Dot(vector, normal) * normal;

        public static Vector3 Transform(Vector3 position, Matrix matrix) =>
            new Vector3(Num.Vector3.Transform(position.ToNumerics(), matrix.Value));

        public static Vector3 Transform(Vector3 value, Quaternion rotation) =>
            new Vector3(Num.Vector3.Transform(value.ToNumerics(), rotation.Value));

        public static void Transform(ref Vector3 value, ref Quaternion rotation, out Vector3 result) =>
            result = Transform(value, rotation);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 v) => new Vector3(-v.X, -v.Y, -v.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator *(float s, Vector3 v) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator /(Vector3 v, float s) => new Vector3(v.X / s, v.Y / s, v.Z / s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    }
}
