/*
 * Backs a page with a radial chart and a cached image; the image handler stores the image URI on
 * the view model, plays a press animation, then runs the view model's detail command.
 */
using _TALLEMEX.ViewModels;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InteractMultiploPage : BasePage
    {
        InteractMultiploViewModel ViewModel => BindingContext as InteractMultiploViewModel;
        public Microcharts.Forms.ChartView grafico = new Microcharts.Forms.ChartView();
        public InteractMultiploPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
            // Must follow InitializeComponent, which creates GraficoRadial.
            grafico = GraficoRadial;
        }

        async void TapGestureRecognizer_BindingContextChanged(object sender, EventArgs e)
        {
            var cached = (FFImageLoading.Forms.CachedImage)sender;
            // A null Source leaves IdImage null.
            var uri = cached.Source?.GetValue(UriImageSource.UriProperty);
            ViewModel.IdImage = uri?.ToString();
            // Shrinks to 90% over 50 ms, holds 100 ms, then restores over 50 ms, so the command
            // runs about 200 ms later.
            await cached.ScaleTo(0.9, 50, Easing.Linear);
            await Task.Delay(100);
            await cached.ScaleTo(1, 50, Easing.Linear);
            ViewModel.ShowDetailPatrocinador.Execute(this);
        }
    }
}
