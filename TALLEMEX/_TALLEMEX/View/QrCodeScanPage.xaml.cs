/*
 * Sets up a page that shows a single-entry radial gauge chart, with a line thickness scaled to
 * platform and screen size. It also handles a bound cached image by storing the image's URI on the
 * view model, briefly shrinking and restoring the image, then running the view model's detail
 * command.
 */
using _TALLEMEX.ViewModels;
using Microcharts;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrCodeScanPage : BasePage
    {
        private QrCodeScanViewModel ViewModel
        {
            get { return this.BindingContext as QrCodeScanViewModel; }
        }

        public Microcharts.Forms.ChartView grafico = new Microcharts.Forms.ChartView();

        public QrCodeScanPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
            // grafico now refers to the GraficoRadial control from the page markup, so the chart
            // built below is shown there.
            grafico = GraficoRadial;

            SKColor linecolor = SKColor.Parse("#D4D4D4");
            float lineSize = 0;
            if (Device.RuntimePlatform == "iOS")
            {
                // For example, width 400 and density 2 give (200 - 60) / 3 ≈ 46.7.
                lineSize = (App.ScreenWidth / 2 - 60) / (5f - App.ScreenDensity);
            }
            else
            {
                // Taller Android screens use a larger divisor, which makes the line thinner.
                if (App.ScreenHeight > 690)
                    lineSize = (App.ScreenWidth / 2 - 60) / (6f - App.ScreenDensity);
                else if (App.ScreenHeight > 620)
                    lineSize = (App.ScreenWidth / 2 - 60) / (5f - App.ScreenDensity);
                else
                    lineSize = (App.ScreenWidth / 2 - 60) / (4f - App.ScreenDensity);
            }

            // There is one entry with value 0 on a 0–100 scale, so the gauge starts empty.
            grafico.Chart = new RadialGaugeChart
            {
                Entries = new Microcharts.Entry[] { new Microcharts.Entry(0) {
                        Color = linecolor}

                },
                MaxValue = 100,
                MinValue = 0,
                BackgroundColor = SKColor.Parse("#FFFFFF").WithAlpha(0),
                Margin = 0,
                LineSize = lineSize
            };

            grafico.BackgroundColor = Color.Transparent;
            grafico.Opacity = 1;


        }

        private async void TapGestureRecognizer_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                var cached = new FFImageLoading.Forms.CachedImage();
                cached = (FFImageLoading.Forms.CachedImage)sender;

                // If Source is null, url is null and ToString throws; the empty catch then skips
                // the animation and the command.
                var url = cached.Source?.GetValue(UriImageSource.UriProperty);
                ViewModel.IdImage = url.ToString();

                await cached.ScaleTo(0.9, 50, Easing.Linear);
                await Task.Delay(100);
                await cached.ScaleTo(1, 50, Easing.Linear);
                // The page itself is passed as the command parameter.
                ViewModel.ShowDetailPatrocinador.Execute(this);
            }
            catch { }
        }
    }
}
