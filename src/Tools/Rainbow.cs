/*
 * Provides a lazily created singleton that maps a factor to a color on a seven-segment rainbow
 * loop, blending linearly between neighbors and wrapping from violet back to red.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Peldaro.Tools
{
    public class Rainbow
    {
        public static Rainbow instance;
        /// <summary>
        /// Creates the single instance on first call and returns that same instance afterwards.
        /// </summary>
        public static Rainbow Get()
        {
            if (instance == null)
            {
                instance = new Rainbow();
            }
            return instance;
        }

        private Rainbow()
        {

        }

        public Color GetRainbowColor(float factor)
        {
            const int RAINBOW_STEP = 7;
            // The whole part of value picks the segment and the fractional part is the blend
            // amount: factor 0.5 gives 3.5, halfway from Green to Blue.
            float value = factor * (float)RAINBOW_STEP;
            int indexValue = (int)Math.Floor(value);
            switch(indexValue)
            {
                case 0:
                    return MathTool.Get().Lerp(Color.Red, Color.Orange, value);
                case 1:
                    return MathTool.Get().Lerp(Color.Orange, Color.Yellow, value - 1.0f);
                case 2:
                    return MathTool.Get().Lerp(Color.Yellow, Color.Green, value - 2.0f);
                case 3:
                    return MathTool.Get().Lerp(Color.Green, Color.Blue, value - 3.0f);
                case 4:
                    return MathTool.Get().Lerp(Color.Blue, Color.Indigo, value - 4.0f);
                case 5:
                    return MathTool.Get().Lerp(Color.Indigo, Color.Violet, value - 5.0f);
                case 6:
                    return MathTool.Get().Lerp(Color.Violet, Color.Red, value - 6.0f);
            }
            // Reached when the segment index falls outside 0 to 6, that is for a factor below 0 or
            // at or above 1; a factor of exactly 1.0 gives index 7 and returns White.
            return Color.White;
        }
    }
}
