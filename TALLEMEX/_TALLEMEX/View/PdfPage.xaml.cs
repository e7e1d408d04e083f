/*
 * Loads the page's XAML layout and exposes its binding context as the view model that the layout
 * binds to.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfPage : BasePage
    {
        /// <summary>
        /// Yields null whenever the binding context is not a PdfViewModel.
        /// </summary>
        PdfViewModel ViewModel => BindingContext as PdfViewModel;

        public PdfPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
    }
}
