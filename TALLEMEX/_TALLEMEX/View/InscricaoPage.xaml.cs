/*
 * Code-behind for the registration web view: bindings supply its address, loading overlay and
 * navigated command, while the Navigating handler watches for event-listing addresses.
 */
using _TALLEMEX.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InscricaoPage : BasePage
    {
        private InscricaoViewModel ViewModel => BindingContext as InscricaoViewModel;

        public InscricaoPage()
        {
            InitializeComponent();
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var url = e.Url;
            // A plain substring match, so any address containing this path counts, whatever its
            // host or query.
            if (url.Contains("/eventos/index/codigoevento/"))
            {
                // Cancelling keeps the web view from loading the listing; the page is then popped
                // off the navigation stack.
                e.Cancel = true;
                this.Navigation.PopAsync();
            }
        }
    }
}
