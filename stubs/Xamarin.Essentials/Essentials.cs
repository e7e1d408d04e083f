// Stand-in for Xamarin.Essentials, whose served library throws off a device. The device's network state
// and model are settable; what the app opens, shares or dials is recorded for the device to show.
// It has no PermissionStatus, so the simple name stays Plugin.Permissions' in files that import both.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>The device's network state.</summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public class DevicePlatform
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }

    public static class DeviceInfo
    {
        public static string Model { get; set; } = "TALLEMEX stand-in";
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;
    }

    public static class ExperimentalFeatures
    {
        public const string ShareFileRequest = "ShareFileRequest_Experimental";

        public static void Enable(params string[] featureNames)
        {
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFile : ReadOnlyFile
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public class ShareFileRequest
    {
        public ShareFile File { get; set; }
    }

    public static class Launcher
    {
        /// <summary>What the app opened: file paths and addresses, in order.</summary>
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(OpenFileRequest request)
        {
            lock (Opened)
                Opened.Add(request.File.FullPath);
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(Uri uri)
        {
            lock (Opened)
                Opened.Add(uri.ToString());
            return Task.FromResult(true);
        }
    }

    public static class Share
    {
        /// <summary>The paths of the files the app shared, in order.</summary>
        public static List<string> Shared { get; } = new List<string>();

        public static Task RequestAsync(ShareFileRequest request)
        {
            lock (Shared)
                Shared.Add(request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>The numbers the app dialed, in order.</summary>
        public static List<string> Dialed { get; } = new List<string>();

        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            lock (Dialed)
                Dialed.Add(number);
        }
    }
}
