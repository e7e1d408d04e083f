/*
 * Code-behind for a list page: the constructor binds it to its view model, and each time the page
 * appears it clears the list's selection, on iOS first scrolling the selected row into view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _TALLEMEX;
using _TALLEMEX.ViewModels;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticiasPage : BasePage
    {
        public NoticiasPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }

        /// <summary>
        /// Yields null when the binding context is not a NoticiasViewModel.
        /// </summary>
        NoticiasViewModel ViewModel => BindingContext as NoticiasViewModel;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == "iOS")
            {
                noticiaListView.ScrollTo(noticiaListView.SelectedItem, ScrollToPosition.MakeVisible, false);
            }

            // With no selected item, tapping the same row again counts as a new selection.
            noticiaListView.SelectedItem = null;
        }
    }
}
