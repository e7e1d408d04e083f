/*
 * Stand-in for Firebase Cloud Messaging's Android service and for Plugin.CurrentActivity: the
 * service receives the data of a push message and, once per app folder, the device's token; the
 * current activity is the one Init was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>What the device does when a push for the app arrives: starts the app's service that filters
        /// com.google.firebase.MESSAGING_EVENT and hands it the message.</summary>
        public static void Deliver(IDictionary<string, string> data) => AppService().OnMessageReceived(new RemoteMessage(data));

        /// <summary>What Firebase does when the app's process starts: the first time, it issues the device's
        /// registration token (kept in the app's folder) and hands it to the app's service.</summary>
        internal static void IssueToken()
        {
            var file = System.IO.Path.Combine(Xamarin.Forms.Platform.Android.Headless.DataDir, "firebase-token");
            if (System.IO.File.Exists(file)) return;
            var token = Guid.NewGuid().ToString("N");
            System.IO.File.WriteAllText(file, token);
            AppService().OnNewToken(token);
        }

        static FirebaseMessagingService AppService()
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes())
                .First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(Android.App.IntentFilterAttribute), false)
                    .OfType<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
            var service = (FirebaseMessagingService)Activator.CreateInstance(type);
            service.OnCreate();
            return service;
        }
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
