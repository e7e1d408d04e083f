/*
 * The service MyFireMessagingService starts when a push arrives while the app is not running. The
 * push is already saved to the notification backup and shown; the service only keeps the process
 * alive until the system stops it.
 */
using Android.App;
using Android.Content;

namespace _TALLEMEX.Droid.Service
{
    [Android.App.Service]
    public class PeriodicServices : Android.App.Service
    {
        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.NotSticky;
        }
    }
}
