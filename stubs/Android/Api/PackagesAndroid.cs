/*
 * Stand-in for the Android-only entry points of the packages the app uses (their Android
 * assemblies): Xamarin.Essentials' Platform, Rg.Plugins.Popup's Popup (the back button goes to the
 * top popup), FFImageLoading's CachedImageRenderer and ZXing's Forms platform. The shared parts of those packages stand in stubs/<package>.
 */
namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Android.App.Activity CurrentActivity { get; private set; }
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) => CurrentActivity = activity;
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init() { }
    }
}

namespace Rg.Plugins.Popup
{
    using System;
    using System.Linq;
    using Rg.Plugins.Popup.Services;

    public static class Popup
    {
        public static void Init(Android.Content.Context context) { }

        /// <summary>The back button with a popup open: the top popup gets it and, when it does not handle it, closes.
        /// With no popup the handler runs (the activity's own back). True when a popup took it.</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count == 0)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!stack.Last().SendBackButtonPressed() && stack.Count == 1)
                PopupNavigation.Instance.PopAllAsync();
            Xamarin.Forms.Platform.Android.Headless.RunPending();
            return true;
        }
    }
}
