/*
 * The terms-of-use popup the main page shows while the user has no opt-in. Accepting records the
 * opt-in on the server and closes the popup; refusing sends "userLogout", which signs the user
 * out and closes the popups. A tap beside the popup does not close it.
 */
using System;
using _TALLEMEX.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupUseTermAppPage : PopupPage
    {
        private PopupUseTermAppViewModel ViewModel => BindingContext as PopupUseTermAppViewModel;

        public PopupUseTermAppPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel != null)
                await ViewModel.LoadAsync();
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void Aceitar_Clicked(object sender, EventArgs e)
        {
            await ViewModel.HubService.InsertGuestsOptInUseTermAsync();
            await Navigation.PopAllPopupAsync();
        }

        private void Recusar_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, "userLogout");
        }
    }
}
