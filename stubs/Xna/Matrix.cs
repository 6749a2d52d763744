// Stand-in for XNA 3.1: Matrix, a 4x4 transform, right-handed with row vectors (wraps System.Numerics.Matrix4x4).
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Matrix
    {
        /// <summary>
        /// Unlike XNA's Matrix, which exposes its sixteen elements as the public fields M11 to M44,
        /// this stub keeps them inside a System.Numerics matrix that callers outside the assembly
        /// cannot reach.
        /// </summary>
        internal Num.Matrix4x4 Value;

        internal Matrix(Num.Matrix4x4 value) { Value = value; }

        public static Matrix Identity => new Matrix(Num.Matrix4x4.Identity);

        public static Matrix CreateTranslation(float x, float y, float z) =>
            new Matrix(Num.Matrix4x4.CreateTranslation(x, y, z));

        public static Matrix CreateScale(float x, float y, float z) =>
            new Matrix(Num.Matrix4x4.CreateScale(x, y, z));

        public static Matrix CreateRotationX(float radians) => new Matrix(Num.Matrix4x4.CreateRotationX(radians));
        public static Matrix CreateRotationY(float radians) => new Matrix(Num.Matrix4x4.CreateRotationY(radians));
        public static Matrix CreateRotationZ(float radians) => new Matrix(Num.Matrix4x4.CreateRotationZ(radians));

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector) =>
            new Matrix(Num.Matrix4x4.CreateLookAt(
                cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUpVector.ToNumerics()));

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio,
            float nearPlaneDistance, float farPlaneDistance) =>
            new Matrix(Num.Matrix4x4.CreatePerspectiveFieldOfView(
                fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));

        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top,
            float zNearPlane, float zFarPlane) =>
            new Matrix(Num.Matrix4x4.CreateOrthographicOffCenter(left, right, bottom, top, zNearPlane, zFarPlane));

        public static Matrix operator *(Matrix a, Matrix b) => new Matrix(a.Value * b.Value);
    }
}
