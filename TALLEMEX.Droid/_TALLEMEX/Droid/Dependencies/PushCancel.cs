/*
 * Removes a shown notification by its id (the push's idmodel); 0 removes them all.
 */
using Android.App;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Droid.Dependencies;

[assembly: Xamarin.Forms.Dependency(typeof(PushCancel))]

namespace _TALLEMEX.Droid.Dependencies
{
    public class PushCancel : IPushCancel
    {
        public void CancelPush(int id)
        {
            var manager = NotificationManager.FromContext(Application.Context);
            if (id == 0)
                manager.CancelAll();
            else
                manager.Cancel(id);
        }
    }
}
