/*
 * Code-behind for the password recovery screen: each time the page appears, it stretches the
 * background image to the screen size and then awaits the bound view model's load.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecuperarSenhaPage : BasePage
    {
        RecuperarSenhaViewModel ViewModel => BindingContext as RecuperarSenhaViewModel;
        public RecuperarSenhaPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

        protected async override void OnAppearing()
        {
            // Uses the app-wide screen dimensions so the background fills the whole display.
            ImageBackground.HeightRequest = App.ScreenHeight;
            ImageBackground.WidthRequest = App.ScreenWidth;
            await ViewModel.LoadAsync();
        }
    }
}
