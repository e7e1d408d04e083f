/*
 * Shows a notification's details. On appearing, it sets the root master-detail page's navigation
 * bar colour, and the toolbar item and back-button tap both close the page, but only while the
 * view model is not loading.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _TALLEMEX.ViewModels;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacoesDetailPage : BasePage
    {
        /// <summary>
        /// Null whenever the binding context is not a NotificacoesDetailViewModel, which the
        /// handlers below rely on.
        /// </summary>
        NotificacoesDetailViewModel ViewModel => BindingContext as NotificacoesDetailViewModel;

        public bool IsIosPage = true;
        public Label labelEvento;

        public NotificacoesDetailPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
            // Assigned after InitializeComponent, which creates the XAML-named TextoEvento label.
            labelEvento = TextoEvento;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var rootPage = Application.Current.MainPage?.Navigation;
            if (rootPage != null && rootPage.NavigationStack.Count() > 0)
            {
                // Only the first page of the root stack is checked for a MasterDetailPage.
                var mainPage = rootPage.NavigationStack?.First() as MasterDetailPage;
                if (mainPage != null)
                {
                    var nav = mainPage.Detail as NavigationPage;
                    nav.BarBackgroundColor = Color.FromHex("#FFAF2F");
                }
            }
        }

        async void ToolbarItemNotificacao_Clicked(object sender, EventArgs e)
        {
            // Taps while LoadingValues is true are ignored, so the page stays open until loading
            // ends.
            if (!ViewModel.LoadingValues)
            {
               await Navigation.PopAsync();
            }
        }

        async void TapGestureRecognizerBackButton_Tapped(object sender, EventArgs e)
        {
            if (!ViewModel.LoadingValues)
            {
               await Navigation.PopAsync();
            }
        }
    }
}
