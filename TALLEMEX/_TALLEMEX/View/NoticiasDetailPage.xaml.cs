/*
 * Detail page that, once its image loads, sizes it to the screen width while keeping its
 * proportions, and hands http or https links from its web view to the device instead of loading
 * them in place.
 */
using _TALLEMEX.ViewModels;
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticiasDetailPage : BasePage
    {
        public NoticiasDetailPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            imagemNoticia.Success += (sender, e) =>
            {
                // Despite its name, this holds width divided by height: an 800×400 image gives 2,
                // so on a 360-wide screen the height becomes 180.
                var height = (double)e.ImageInformation.OriginalWidth / e.ImageInformation.OriginalHeight;
                imagemNoticia.HeightRequest = App.ScreenWidth / height;
            };
        }

        private NoticiasDetailViewModel ViewModel => BindingContext as NoticiasDetailViewModel;

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Other schemes are not intercepted and load normally; if opening the link throws, the
            // cancel is skipped and the web view navigates too.
            if (e.Url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    Device.OpenUri(new Uri(e.Url));

                    // Vetando que a página seja aberta, após a janela do aplicativo abrir
                    e.Cancel = true;
                }
                catch (Exception)
                {

                }

            }
        }
    }
}
