/*
 * Closes the app: finishes the current activity and the ones below it.
 */
using Plugin.CurrentActivity;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Droid.Dependencies;

[assembly: Xamarin.Forms.Dependency(typeof(Close))]

namespace _TALLEMEX.Droid.Dependencies
{
    public class Close : IClose
    {
        public void closeApplication()
        {
            CrossCurrentActivity.Current.Activity?.FinishAffinity();
        }
    }
}
