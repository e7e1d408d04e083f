/*
 * Hosts a web view that closes the page on two URL patterns instead of loading them, and turns the
 * hardware back button into browser-history back while the view model reports a web page.
 */
using _TALLEMEX.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransparenciaPage : BasePage
    {
        TransparenciaViewModel ViewModel => BindingContext as TransparenciaViewModel;

        public TransparenciaPage()
        {
            InitializeComponent();
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("/eventos/index/codigoevento/"))
            {
                e.Cancel = true;
                Navigation.PopAsync();
            }

            // Checked separately from the first pattern, so a matching URL dismisses a modal page
            // rather than popping the navigation stack.
            if (e.Url.Contains("close-window"))
            {
                e.Cancel = true;
                Navigation.PopModalAsync();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (ViewModel.IsWebPage)
            {
                webPage.GoBack();
                // Returning true marks the press as handled, so the page stays open.
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
