/*
 * Code-behind for an information page that publishes its XAML logo image through a public field
 * and hides the navigation back button each time the page appears.
 */
using _TALLEMEX.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformacoesPage : BasePage
    {
        public CachedImage LogoEvento;

        /// <summary>
        /// Yields null unless BindingContext already holds an InformacoesViewModel, since it casts
        /// with as.
        /// </summary>
        private InformacoesViewModel ViewModel => BindingContext as InformacoesViewModel;

        public InformacoesPage()
        {           
            InitializeComponent();

            // Must follow InitializeComponent, which creates the named logo element; before that
            // it would be null.
            LogoEvento = logo;

            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
