/*
 * Adds a Color extension that returns its hex string by delegating to ToRgbHex.
 */
using _TALLEMEX.UI.Util;
using Xamarin.Forms;

namespace _TALLEMEX.View
{
    public static class ConvertCollor
    {
        public static string GetHexString(this Color color)
        {
            return color.ToRgbHex();
        }
    }
}
