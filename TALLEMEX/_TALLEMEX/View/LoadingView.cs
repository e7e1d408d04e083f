/*
 * A running activity indicator shown while IsLoading is set (the survey's question rows use it
 * while alternatives load).
 */
using Xamarin.Forms;

namespace _TALLEMEX.View
{
    public class LoadingView : ContentView
    {
        public static readonly BindableProperty IsLoadingProperty =
            BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingView), false,
                propertyChanged: (b, o, n) => ((ActivityIndicator)((LoadingView)b).Content).IsRunning = (bool)n);

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public LoadingView()
        {
            Content = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center };
        }
    }
}
