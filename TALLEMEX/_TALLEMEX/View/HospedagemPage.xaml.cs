/*
 * Code-behind for the travel-details page, which builds the compiled XAML layout whose bindings
 * read from a HospedagemViewModel.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HospedagemPage : BasePage
    {
        /// <summary>
        /// Yields null whenever BindingContext is not a HospedagemViewModel.
        /// </summary>
        HospedagemViewModel ViewModel => BindingContext as HospedagemViewModel;

        public HospedagemPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }
    }
}
