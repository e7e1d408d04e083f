/*
 * Code-behind for a page holding a case list; each time the page appears it clears the list's
 * selection, on iOS first scrolling back to the selected row.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _TALLEMEX.ViewModels;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CasesSucessoPage : BasePage
    {
        CasesSucessoViewModel ViewModel => BindingContext as CasesSucessoViewModel;

        public CasesSucessoPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Runs before the selection is cleared, while SelectedItem still holds the
                // previous row.
                CasesListView.ScrollTo(CasesListView.SelectedItem, ScrollToPosition.Start, false);
            }
            // With no item selected, tapping the same row again counts as a new selection.
            CasesListView.SelectedItem = null;
        }
    }
}
