/*
 * Stand-in for the device's Android.Content, Android.Content.Res, Android.OS, Android.Util and Java.IO
 * types, as far as the Android part calls them. The app's private folder is Headless.DataDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms.Platform.Android;

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    // The app only imports this namespace.
    internal static class Namespace { }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>
        /// Fixed at 1080 by 1920 and density 3 here; Android reports the device's display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { M = 23, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always 28 here; Android reports the running device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v : null;
        public ICollection<string> KeySet() => values.Keys;
    }

    public static class Environment
    {
        public static string DirectoryDownloads = "Download";
        public static string DirectoryPictures = "Pictures";
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        /// <summary>The id of a resource of the app (its generated Resource class) by type and name; 0 when none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // The package argument is ignored here; Android uses it for names given without one.
            var field = Kinds(defType).Select(k => k.GetField(name)).FirstOrDefault(f => f != null);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        /// <summary>The name of the app's resource with that id.</summary>
        public string GetName(int id, string defType) => Kinds(defType).SelectMany(k => k.GetFields()).First(f => (int)f.GetValue(null) == id).Name;

        static IEnumerable<Type> Kinds(string defType) => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
            .SelectMany(a => a.GetTypes().Where(t => t.Name == "Resource" && t.IsClass))
            .Select(t => t.GetNestedTypes().FirstOrDefault(n => n.Name.Equals(defType, StringComparison.OrdinalIgnoreCase))).Where(k => k != null);

        /// <summary>
        /// Any id gives a 1 by 1 bitmap drawable here; Android throws Resources.NotFoundException
        /// for an id naming no drawable.
        /// </summary>
        public Graphics.Drawables.Drawable GetDrawable(int id) => new Graphics.Drawables.BitmapDrawable(this, new Graphics.Bitmap(id, 1, 1));
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000 }

    public class Context
    {
        public const string ActivityService = "activity";
        public const string NotificationService = "notification";
        static readonly Res.Resources resources = new Res.Resources();

        public virtual Context ApplicationContext => App.Application.Context;
        public virtual Res.Resources Resources => resources;
        /// <summary>The package the manifest names.</summary>
        public string PackageName => App.Application.PackageName;
        public Java.IO.File FilesDir => new Java.IO.File(Headless.DataDir);

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = Path.Combine(Headless.DataDir, "external", type ?? "");
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        public object GetSystemService(string name) => name switch
        {
            ActivityService => new App.ActivityManager(),
            NotificationService => App.NotificationManager.FromContext(this),
            _ => null
        };

        /// <summary>Starts a service of the app: it is created and started at once.</summary>
        public ComponentName StartService(Intent intent)
        {
            // Each call makes a new instance and runs OnCreate and OnStartCommand at once with
            // start id 1; Android starts it later, reuses a running instance and numbers each
            // start.
            var service = (App.Service)Activator.CreateInstance(intent.Component);
            App.Application.Services.Add(service);
            service.OnCreate();
            service.OnStartCommand(intent, 0, 1);
            return new ComponentName();
        }

        /// <summary>The name of the app's resource with that id.</summary>
        public string GetName(int id, string defType) => Kinds(defType).SelectMany(k => k.GetFields()).First(f => (int)f.GetValue(null) == id).Name;

        static IEnumerable<Type> Kinds(string defType) => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
            .SelectMany(a => a.GetTypes().Where(t => t.Name == "Resource" && t.IsClass))
            .Select(t => t.GetNestedTypes().FirstOrDefault(n => n.Name.Equals(defType, StringComparison.OrdinalIgnoreCase))).Where(k => k != null);

        public Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);
    }

    public class ComponentName { }

    public class Intent
    {
        public Intent() { }
        public Intent(Context context, Type type) { Component = type; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        OS.Bundle extras;
        public OS.Bundle Extras => extras;
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { (extras ??= new OS.Bundle()).PutString(name, value); return this; }
    }
}
