// Stand-in for XNA 3.1: Quaternion, a rotation (wraps System.Numerics.Quaternion).
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Quaternion
    {
        internal Num.Quaternion Value;

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) =>
            new Quaternion { Value = Num.Quaternion.CreateFromAxisAngle(axis.ToNumerics(), angle) };
    }
}
