// Stand-in for Plugin.Permissions: the device answers every check and request with Answer
// (Granted unless a test or the device denies); opening the app's settings is counted.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Storage,
        MediaLibrary
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        /// <summary>The device's answer to every check and request.</summary>
        public static PermissionStatus Answer { get; set; } = PermissionStatus.Granted;

        /// <summary>How often the app sent the user to its settings.</summary>
        public static int SettingsOpened { get; set; }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Answer);

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() => Task.FromResult(Answer);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => Answer));

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() => Task.FromResult(Answer);

        public bool OpenAppSettings()
        {
            SettingsOpened++;
            return true;
        }
    }

    public abstract class BasePermission
    {
    }

    public class StoragePermission : BasePermission
    {
    }

    public class MediaLibraryPermission : BasePermission
    {
    }
}
