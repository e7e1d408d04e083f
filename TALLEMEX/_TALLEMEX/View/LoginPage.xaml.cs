/*
 * Login page code-behind: when the page appears, it colors the navigation bar, sizes the
 * background image to the screen, re-enables the view model and awaits its loading. Event handlers
 * toggle password masking, move focus from the first entry to the password field, open the
 * language picker, and pass the picked language to the view model.
 */
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Util;
using _TALLEMEX.ViewModels;
using Plugin.Connectivity;
using System;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BasePage
    {

        /// <summary>
        /// Null whenever BindingContext is not a LoginViewModel, which the null checks below rely
        /// on.
        /// </summary>
        private LoginViewModel ViewModel => BindingContext as LoginViewModel;

        public LoginPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
            // Empty title means pages pushed from here show no text beside their back arrow.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        public void ShowPass(object sender, EventArgs args)
        {
            // An empty field keeps its current masking state.
            if (!string.IsNullOrEmpty(Password.Text))
                Password.IsPassword = !Password.IsPassword;
        }

        protected override async void OnAppearing()
        {
            NavigationPage navigation = App.Current.MainPage as NavigationPage;
            if (navigation != null)
            {
                navigation.BarBackgroundColor = (Color)App.Current.Resources["GrayBarCollorDefault"];
                navigation.BarTextColor = Color.White;
            }
            ImageBackground.HeightRequest = App.ScreenHeight;
            ImageBackground.WidthRequest = App.ScreenWidth;
            // Skipped when no LoginViewModel is bound.
            if (ViewModel != null)
            {
                ViewModel.IsEnablePage = true;
                await ViewModel.LoadAsync();
            }
        }

        public void NextEntry(object sender, EventArgs args)
        {
            Password.Focus();
        }

        private void ShowLanguagePicker_Tapped(object sender, EventArgs e)
        {
            // Focusing a Picker opens its selection list.
            LanguagePicker.Focus();
        }

        private void OnLanguageSelectedPicker_Clicked(object sender, EventArgs e)
        {
            // Uses the sender, so the picker that raised the event supplies the selection.
            var LanguagePicker = (Picker)sender;
            Models.LanguageSelecionApp language = (Models.LanguageSelecionApp)LanguagePicker.SelectedItem;
            ViewModel.OnLanguageSelectedPicker(language, LanguagePicker);
        }
    }
}
