// Stand-in for Plugin.Connectivity: connected while the device's network state
// (Xamarin.Essentials.Connectivity.NetworkAccess, set by the device or a test) is Internet.
namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
    }
}
