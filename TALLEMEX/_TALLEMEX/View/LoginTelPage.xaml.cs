/*
 * Code-behind for a login screen: when the page appears with a LoginTelViewModel as its binding
 * context, it recolors the navigation bar, sizes the background image to the page and awaits the
 * view model's LoadAsync.
 */
using System;
using System.Runtime.CompilerServices;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginTelPage : BasePage
    {
        /// <summary>
        /// Yields null, not an exception, when the binding context is unset or of another type,
        /// which makes OnAppearing skip all its work.
        /// </summary>
        private LoginTelViewModel ViewModel { get { return BindingContext as LoginTelViewModel; } }
        public LoginTelPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }
        protected override async void OnAppearing()
        {
            if (ViewModel != null)
            {
                var navigationPage = Xamarin.Forms.Application.Current.MainPage as NavigationPage;
                if (navigationPage != null)
                {
                    // The unboxing cast throws if the resource holds something other than a Color.
                    navigationPage.BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["GrayBarCollorDefault"];
                    navigationPage.BarTextColor = Color.White;
                }
                ImageBackground.HeightRequest = Height;
                ImageBackground.WidthRequest = Width;
                await ViewModel.LoadAsync();
            }
        }
        private void Button_Clicked()
        {
            
        }
    }
}
