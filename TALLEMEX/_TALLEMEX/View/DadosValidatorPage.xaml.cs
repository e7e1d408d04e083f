/*
 * Runs a three-entry code screen: the constructor exposes the XAML entries through public fields,
 * and each appearance passes navigation and screen-based sizes to the view model, focuses the
 * first entry, stretches the background, then awaits the view model's load.
 */
using _TALLEMEX.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DadosValidatorPage : BasePage
    {
        private DadosValidatorViewModel ViewModel => BindingContext as DadosValidatorViewModel;

        public Entry CodeEntrySMS1;
        public Entry CodeEntrySMS2;
        public Entry CodeEntrySMS3;

        public DadosValidatorPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
            CodeEntrySMS1 = CodeEntry1;
            CodeEntrySMS2 = CodeEntry2;
            CodeEntrySMS3 = CodeEntry3;
        }

        protected override async void OnAppearing()
        {
            if (ViewModel == null)
                return;
            ViewModel.Navigation = Navigation;
            // With a screen width of 400, SizeCube is 400/4 − 40 = 60, while SizeCubeWidth is 100.
            ViewModel.SizeCube = App.ScreenWidth / 4 - (App.ScreenWidth * .1);
            ViewModel.SizeCubeWidth = App.ScreenWidth / 4;
            CodeEntry1.Focus();
            ImageBackground.HeightRequest = this.Height;
            ImageBackground.WidthRequest = this.Width;
            await ViewModel.LoadAsync();
        }        
    }
}
