/*
 * The busy overlay the pages show over their content while they load: a dimmed layer with a
 * running activity indicator.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class LoadingPage : ContentView
    {
        public LoadingPage()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.3);
            Content = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
