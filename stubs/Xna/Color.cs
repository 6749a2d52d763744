// Stand-in for XNA 3.1: Color, a packed RGBA colour of bytes (in Microsoft.Xna.Framework.Graphics, as in 3.1).
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Unlike XNA's Color, which has == and != operators, this stub defines no equality operators,
    /// so comparing two colours with == does not compile here.
    /// </summary>
    public struct Color
    {
        private byte r, g, b, a;

        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }

        public Color(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public Color(float r, float g, float b, float a) : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a)) { }

        public Color(Vector4 v) : this(v.X, v.Y, v.Z, v.W) { }

        public Color(Color rgb, byte a) : this(rgb.r, rgb.g, rgb.b, a) { }

        public Color(Color rgb, float a) : this(rgb.r, rgb.g, rgb.b, ToByte(a)) { }

        private static byte ToByte(float v) => (byte)(Math.Clamp(v, 0f, 1f) * 255f + 0.5f);

        public byte R => r;
        public byte G => g;
        public byte B => b;
        public byte A { get => a; set => a = value; }

        public Vector3 ToVector3() => new Vector3(r / 255f, g / 255f, b / 255f);
        public Vector4 ToVector4() => new Vector4(r / 255f, g / 255f, b / 255f, a / 255f);

        public static Color Black => new Color((byte)0, (byte)0, (byte)0);
        public static Color Blue => new Color((byte)0, (byte)0, (byte)255);
        public static Color Green => new Color((byte)0, (byte)128, (byte)0);
        public static Color Indigo => new Color((byte)75, (byte)0, (byte)130);
        public static Color Maroon => new Color((byte)128, (byte)0, (byte)0);
        public static Color Orange => new Color((byte)255, (byte)165, (byte)0);
        public static Color Red => new Color((byte)255, (byte)0, (byte)0);
        public static Color TransparentWhite => new Color((byte)255, (byte)255, (byte)255, (byte)0);
        public static Color Violet => new Color((byte)238, (byte)130, (byte)238);
        public static Color White => new Color((byte)255, (byte)255, (byte)255);
        public static Color Yellow => new Color((byte)255, (byte)255, (byte)0);
    }
}
