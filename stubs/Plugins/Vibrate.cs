// Stand-in for Plugin.Vibrate: the device counts the vibrations the app asks for.
using System;
using Plugin.Vibrate.Abstractions;

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration(TimeSpan? duration = null);
    }
}

namespace Plugin.Vibrate
{
    public class CrossVibrate : IVibrate
    {
        public static IVibrate Current { get; } = new CrossVibrate();

        /// <summary>How often the device vibrated.</summary>
        public static int Vibrations { get; set; }

        public void Vibration(TimeSpan? duration = null)
        {
            Vibrations++;
        }
    }
}
