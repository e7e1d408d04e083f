/*
 * Short vibration after a QR code is read.
 */
using System;
using Plugin.Vibrate;

namespace _TALLEMEX.UI.Util
{
    public static class VibrateCall
    {
        public static void Vibrate()
        {
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(300));
        }
    }
}
