// Stand-in for Plugin.Media: taking or picking a photo returns the file the device was handed (Photo),
// or nothing when Photo is null (the user cancelled).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class MediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool RotateImage { get; set; }
    }

    public class StoreCameraMediaOptions : MediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool? AllowCropping { get; set; }
    }

    public class PickMediaOptions
    {
    }

    public class MediaPermissionException : Exception
    {
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        /// <summary>The path of the photo the device hands the app; null when the user cancels.</summary>
        public static string Photo { get; set; }

        /// <summary>Whether the device has a camera.</summary>
        public static bool HasCamera { get; set; } = true;

        public bool IsCameraAvailable => HasCamera;
        public bool IsTakePhotoSupported => HasCamera;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken? token = null) => PickPhotoAsync();

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken? token = null) =>
            Task.FromResult(Photo == null ? null : new MediaFile(Photo));
    }
}
