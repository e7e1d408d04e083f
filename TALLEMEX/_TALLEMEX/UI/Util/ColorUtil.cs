/*
 * Colour helpers: a Forms colour as the six hex digits RRGGBB (callers add the '#'), a Forms
 * colour as a SkiaSharp colour, and a SkiaSharp colour from hue, saturation, value and alpha.
 */
using SkiaSharp;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Util
{
    public static class ColorUtil
    {
        public static string ToRgbHex(this Color color)
        {
            return $"{(int)(color.R * 255):X2}{(int)(color.G * 255):X2}{(int)(color.B * 255):X2}";
        }

        public static SKColor ToSKColorUtil(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }

    public static class SKColorUtil
    {
        /// <summary>
        /// Hue in 0–360, saturation and value in 0–100.
        /// </summary>
        public static SKColor FromHsv(float h, float s, float v, byte a)
        {
            return SKColor.FromHsv(h, s, v, a);
        }
    }
}
