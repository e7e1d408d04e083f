/*
 * Stand-in for Firebase Cloud Messaging's Android service and for Plugin.CurrentActivity: the
 * service receives the data of a push message; the current activity is the one Init was given.
 */
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; set; }
        void Init(Android.App.Activity activity, Android.OS.Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        class Tracker : ICurrentActivity
        {
            public Android.App.Activity Activity { get; set; }
            public void Init(Android.App.Activity activity, Android.OS.Bundle bundle) => Activity = activity;
        }

        public static ICurrentActivity Current { get; } = new Tracker();
    }
}
