// Stand-in for Plugin.LatestVersion: the installed version the device reports, and a count of the
// times the app opened its store page (nothing is bought or installed).
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public class CrossLatestVersion
    {
        public static CrossLatestVersion Current { get; } = new CrossLatestVersion();

        /// <summary>The version of the installed app, as the device reports it.</summary>
        public static string InstalledVersion { get; set; } = "1";

        /// <summary>How often the app opened its store page.</summary>
        public static int StoreOpened { get; set; }

        public string InstalledVersionNumber => InstalledVersion;

        public Task OpenAppInStore()
        {
            StoreOpened++;
            return Task.CompletedTask;
        }
    }
}
