/*
 * Page that, whenever it appears, passes its navigation to the view model held in its binding
 * context, then awaits that model's load.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using _TALLEMEX.ViewModels;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FraternoInformacoesPage : BasePage
    {
        /// <summary>
        /// The as-cast yields null, not an exception, for a missing or differently typed context.
        /// </summary>
        private FraternoInformacoesViewModel ViewModel => BindingContext as FraternoInformacoesViewModel;

        public FraternoInformacoesPage()
        {
            this.InitializeComponent();

            BindingContext = ViewModel;
        }

        protected async override void OnAppearing()
        {
            if (ViewModel == null) return;

            ViewModel.Navigation = Navigation;

            await ViewModel.LoadAsync();
        }
    }
}
