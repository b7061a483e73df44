/*
 * Calls a color bright when sqrt(0.241R² + 0.691G² + 0.068B²) reaches 180: white gives 255, pure
 * green about 212, pure red about 125.
 */
using System;
using System.Windows.Media;

namespace SafePLC.Core.Utilities
{
    public static class ColorUtils
    {
        public static bool IsBrightColor(Color color)
        {
            
            int red = color.R, green = color.G, blue = color.B;
            float luminance = (float)(Math.Sqrt(((int)red * (int)red * .241) + ((int)green * (int)green * .691) + ((int)blue * (int)blue * .068)));

            return luminance >= 180;
        }
    }

}
