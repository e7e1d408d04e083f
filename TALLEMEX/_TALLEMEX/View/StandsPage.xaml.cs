/*
 * Page code-behind that records an image's URI on its StandsViewModel when a cached image raises
 * the handled event, plays a short press animation, then runs the view model's detail command.
 */
using System;
using System.Threading.Tasks;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StandsPage : BasePage
	{

        /// <summary>
        /// Null whenever the binding context is not a StandsViewModel.
        /// </summary>
        private StandsViewModel ViewModel => BindingContext as StandsViewModel;

        public StandsPage ()
		{
			InitializeComponent ();
            BindingContext = ViewModel;
		}

        async void TapGestureRecognizer_BindingContextChanged(object sender, EventArgs e)
        {
            var cached = (FFImageLoading.Forms.CachedImage)sender;
            
            var value=cached.Source?.GetValue(UriImageSource.UriProperty);
            ViewModel.IdImage = value.ToString();
            // Shrinks to 90% over 50 ms, holds for 100 ms, then restores, so the detail command
            // starts only after about 200 ms.
            await cached.ScaleTo(0.9, 50, Easing.Linear);
            await Task.Delay(100);
            await cached.ScaleTo(1, 50, Easing.Linear);
           

            ViewModel.ShowDetailPatrocinador.Execute(this);
        }
    }
}
