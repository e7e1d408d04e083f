/*
 * Each time the page appears, this code-behind scrolls the activities list to its selected row on
 * iOS, then clears the selection.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtividadesTecnicasPage : BasePage
    {

        private AtividadesTecnicasViewModel ViewModel
        {
            // Yields null when the binding context is not an AtividadesTecnicasViewModel.
            get { return BindingContext as AtividadesTecnicasViewModel; }
        }

        public AtividadesTecnicasPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == "iOS")
            {
                // The scroll uses the selected item, so it must run before the clear below.
                AtividadesListView.ScrollTo(AtividadesListView.SelectedItem, ScrollToPosition.Start, false);
            }
            AtividadesListView.SelectedItem = null;
        }

    }
}
