// Stand-in for XNA 3.1: MathHelper, the angle constants and degree/radian conversion.
namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)System.Math.PI;
        public const float PiOver2 = (float)(System.Math.PI / 2.0);

        public static float ToRadians(float degrees) => degrees * (Pi / 180f);
    }
}
