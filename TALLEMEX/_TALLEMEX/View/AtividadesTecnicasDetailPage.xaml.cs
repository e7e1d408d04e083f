/*
 * Code-behind for the session detail page; it loads the compiled XAML layout and reads the page's
 * binding context as its view model.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtividadesTecnicasDetailPage : BasePage
    {
        /// <summary>
        /// Yields null whenever the binding context is unset or of another type, because of the as
        /// cast.
        /// </summary>
        AtividadesTecnicasDetailViewModel ViewModel { get => BindingContext as AtividadesTecnicasDetailViewModel; }

        public AtividadesTecnicasDetailPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
    }
}
