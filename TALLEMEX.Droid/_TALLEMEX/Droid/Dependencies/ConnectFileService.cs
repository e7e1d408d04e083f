/*
 * The app's folders on Android: the backups under the app's private files folder, the downloads
 * (Excel and PDF exports) and the photos in its external files folders.
 */
using System.IO;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Droid.Dependencies;

[assembly: Xamarin.Forms.Dependency(typeof(ConnectFileService))]

namespace _TALLEMEX.Droid.Dependencies
{
    public class ConnectFileService : IConnectFileService
    {
        /// <summary>The backup folder, ending with a separator: BackupService appends the file names.</summary>
        public string ReadLocationFile()
        {
            var dir = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "backup");
            Directory.CreateDirectory(dir);
            return dir + Path.DirectorySeparatorChar;
        }

        public string ReadDownloadDir()
        {
            return Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
        }

        public string ReadLocationPhotoFile()
        {
            return Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).AbsolutePath;
        }
    }
}
