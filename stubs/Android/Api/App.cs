/*
 * Stand-in for the device's Android.App types as far as the Android part calls them: activities and
 * services with their lifecycle (started by Application.Launch as the system starts them), the
 * activity manager's view of the running process, pending intents, and a NotificationManager that
 * keeps the notifications posted (listable, cancellable).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Application : Context
    {
        static string packageName;
        public static Context Context { get; } = new Application();
        public override Context ApplicationContext => Context;
        /// <summary>The activity in the foreground (null when none is).</summary>
        public static Activity Current { get; internal set; }
        internal static List<Service> Services { get; } = new List<Service>();

        /// <summary>The package attribute of the AndroidManifest.xml shipped beside the app.</summary>
        internal static new string PackageName => packageName ??= File.Exists(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"))
            ? (string)XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root.Attribute("package")
            : "app";

        /// <summary>What the system does at a launch: creates the launcher activity (or the intent's), then OnCreate, OnStart, OnResume.</summary>
        public static Activity Launch(Intent intent = null)
        {
            var type = intent?.Component ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().Any(x => x.MainLauncher));
            // the phone's locale: the app's users are in Brazil (dates such as "19/12" are read in it)
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent ?? new Intent();
            Current = activity;
            activity.Create(null);
            Firebase.Messaging.FirebaseMessagingService.IssueToken();
            activity.Start();
            return activity;
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public Views.Window Window { get; } = new Views.Window();
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        public virtual void OnBackPressed() => MoveTaskToBack(true);
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults) { }
        /// <summary>
        /// On Android, sending the task to the back also calls OnStop after OnPause; this stub
        /// calls only OnPause and clears Application.Current.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) { OnPause(); Application.Current = null; return true; }
        /// <summary>The user opens the app again from the background: it comes to the front and resumes.</summary>
        public void BringToFront() { Application.Current = this; Start(); }
        /// <summary>
        /// On Android, Finish leads on to OnPause, OnStop and OnDestroy; this stub only sets
        /// IsFinishing and clears Current, with no lifecycle callbacks.
        /// </summary>
        public void Finish() { IsFinishing = true; if (Application.Current == this) Application.Current = null; }
        public void FinishAffinity() => Finish();
        readonly Views.ViewGroup content = new Views.ViewGroup(Application.Context);
        public void SetContentView(Views.View view) => content.AddView(view);
        /// <summary>The view with that id in the activity's content.</summary>
        public Views.View FindViewById(int id) => Find(content, id);
        static Views.View Find(Views.View view, int id)
        {
            if (view.Id == id) return view;
            if (view is Views.ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    if (Find(group.GetChildAt(i), id) is Views.View found) return found;
            return null;
        }
        internal void Start() { OnStart(); OnResume(); }
        internal void Create(Bundle b) => OnCreate(b);
    }

    public class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual Android.App.StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual IBinder OnBind(Intent intent) => null;
    }

    public interface IBinder { }
    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }
    [Flags] public enum StartCommandFlags { None = 0 }

    public enum Importance { Foreground = 100, Background = 400, Gone = 1000 }

    public class ActivityManager
    {
        public class RunningAppProcessInfo
        {
            public string ProcessName { get; set; }
            public Importance Importance { get; set; }
        }

        /// <summary>The app's process is in the foreground while one of its activities is.</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            outState.ProcessName = Application.PackageName;
            // Android reports other importance levels as well, such as visible or service. This
            // stub gives only Foreground while an activity is current, and Background otherwise.
            outState.Importance = Application.Current != null ? Importance.Foreground : Importance.Background;
        }

        /// <summary>The app's own process (this one): the only process an app may see.</summary>
        public IList<RunningAppProcessInfo> RunningAppProcesses
        {
            get
            {
                var info = new RunningAppProcessInfo();
                GetMyMemoryState(info);
                return new List<RunningAppProcessInfo> { info };
            }
        }
    }

    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000, UpdateCurrent = 0x8000000, Immutable = 0x4000000 }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }
        /// <summary>
        /// This stub ignores requestCode and flags and makes a new PendingIntent on every call, so
        /// UpdateCurrent and OneShot change nothing and Send may run any number of times. On
        /// Android, these flags decide whether a matching pending intent is reused with updated
        /// extras, and a one-shot intent can be sent only once.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
        /// <summary>What a tap on the notification does: starts its activity with its extras.</summary>
        public void Send() => Application.Launch(Intent);
    }

    public enum NotificationImportance { Default = 3, High = 4, Low = 2 }
    public enum NotificationVisibility { Private = 0, Public = 1, Secret = -1 }
    [Flags] public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }
    public enum NotificationPriority { Default = 0, High = 1 }

    public class Notification
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public Bundle Extras { get; } = new Bundle();
        public PendingIntent ContentIntent { get; set; }
        public string ChannelId { get; set; }
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool ShouldVibrate { get; private set; }
        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
    }

    public class NotificationManager
    {
        static readonly NotificationManager instance = new NotificationManager();
        readonly List<Android.Service.Notification.StatusBarNotification> shown = new List<Android.Service.Notification.StatusBarNotification>();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        public static NotificationManager FromContext(Context context) => instance;
        public void CreateNotificationChannel(NotificationChannel channel) => channels[channel.Id] = channel;
        public NotificationChannel GetNotificationChannel(string id) => channels.TryGetValue(id, out var c) ? c : null;

        /// <summary>Shows the notification; one with the same id is replaced.</summary>
        public void Notify(int id, Notification notification)
        {
            lock (shown)
            {
                shown.RemoveAll(n => n.Id == id);
                shown.Add(new Android.Service.Notification.StatusBarNotification(id, notification));
            }
        }

        public void Cancel(int id) { lock (shown) shown.RemoveAll(n => n.Id == id); }
        public void CancelAll() { lock (shown) shown.Clear(); }
        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications() { lock (shown) return shown.ToArray(); }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification
    {
        public StatusBarNotification(int id, Android.App.Notification notification) { Id = id; Notification = notification; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}

namespace Android.Content.PM
{
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400, UiMode = 0x200, ScreenLayout = 0x100, SmallestScreenSize = 0x800 }
    public enum Permission { Granted = 0, Denied = -1 }
}
