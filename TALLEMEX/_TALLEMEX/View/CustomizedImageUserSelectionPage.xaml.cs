/*
 * Code-behind for a popup page that builds its view model from the passed personal-data record and
 * makes it the binding context for the XAML bindings.
 */
using _TALLEMEX.Models;
using _TALLEMEX.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    public partial class CustomizedImageUserSelectionPage : PopupPage
    {
        CustomizedImageUserSelectionViewModel ViewModel;
        public CustomizedImageUserSelectionPage(DadosPessoais userdate)
        {
            InitializeComponent();
            ViewModel = new CustomizedImageUserSelectionViewModel(userdate);
            // The view model must be built before it is assigned, so bindings never resolve
            // against null.
            this.BindingContext = ViewModel;
        }
    }
}
