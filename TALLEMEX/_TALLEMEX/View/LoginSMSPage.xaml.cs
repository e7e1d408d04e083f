/*
 * Shows four code entries, exposed through public fields set in the constructor; on each
 * appearance it passes the page's navigation to the view model, recolors the navigation bar,
 * stretches the background image, awaits the view model's load, then sizes the boxes from the page
 * width and focuses the first entry.
 */
using _TALLEMEX.UI.Effects;
using _TALLEMEX.ViewModels;
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginSMSPage : BasePage
    {
        public Entry CodeEntrySMS1, CodeEntrySMS2, CodeEntrySMS3, CodeEntrySMS4;

        LoginSMSViewModel ViewModel => BindingContext as LoginSMSViewModel;

        public LoginSMSPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            CodeEntrySMS1 = CodeEntry1;
            CodeEntrySMS2 = CodeEntry2;
            CodeEntrySMS3 = CodeEntry3;
            CodeEntrySMS4 = CodeEntry4;
        }

        protected override async void OnAppearing()
        {
            // Without a LoginSMSViewModel as binding context, nothing below runs, including the
            // focus on the first entry.
            if (ViewModel == null)
                return;

            ViewModel.Navigation = Navigation;

            if (App.Current.MainPage is NavigationPage nav)
            {
                nav.BarBackgroundColor = (Color)App.Current.Resources["GrayBarCollorDefault"];
                nav.BarTextColor = Color.White;
            }

            ImageBackground.HeightRequest = this.Height;
            ImageBackground.WidthRequest = this.Width;

            await ViewModel.LoadAsync();

            // For a page width of 400, SizeCube is 100 - 40 = 60 and SizeCubeWidth is 100.
            ViewModel.SizeCube = Width / 4 - Width * .1;
            ViewModel.SizeCubeWidth = Width / 4;

            CodeEntry1.Focus();
        }
    }
}
