/*
 * Xamarin.Forms page that, whenever it appears, scrolls the activities list to its selected item
 * on iOS and then clears the selection.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformacoesGeraisPage : BasePage
    {
        /// <summary>
        /// Yields null when the binding context isn't an InformacoesGeraisViewModel, because of the
        /// as-cast.
        /// </summary>
        private InformacoesGeraisViewModel ViewModel => this.BindingContext as InformacoesGeraisViewModel;


        public InformacoesGeraisPage()
        {
            InitializeComponent();
            this.BindingContext = ViewModel;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Must run before the selection is cleared below, since it scrolls to that item;
                // false disables animation.
                AtividadesListView.ScrollTo(AtividadesListView.SelectedItem, ScrollToPosition.MakeVisible, false);
            }
            AtividadesListView.SelectedItem = null;
        }
    }
}
