/*
 * Code-behind for a menu page: it exposes the configuration button, logo and menu list to other
 * code, and keeps the logo's height matched to the image's aspect ratio. Each time the page
 * appears, it passes its navigation to the view model, waits for loading, then hands over the
 * logo.
 */
using System;

using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    public partial class MasterPage : BasePage
    {
        public Frame botaoConfig;

        public CachedImage LogoAtual;

        private ViewModels.MasterViewModel ViewModel => this.BindingContext as ViewModels.MasterViewModel;

        private double scaleLogo = 0;

        public ListView listViewMenu => ListViewMenu;

        public MasterPage()
        {
            InitializeComponent();
            this.BindingContext = ViewModel;
            botaoConfig = ButtonConfiguracoes;

            LogoAtual = logo;
            logo.Success += (sender, e) =>
            {
                // Width-to-height ratio of the loaded image; a 400x100 image gives 4.
                scaleLogo = e.ImageInformation.OriginalWidth / (double)e.ImageInformation.OriginalHeight;
            };

            logo.SizeChanged += (sender, e) =>
            {
                // Waits until both the image has loaded and layout has given a width, so there is
                // never a division by zero.
                if (logo.Width > 0 && scaleLogo > 0)
                {
                    // A width of 200 with ratio 4 requests height 50.
                    logo.HeightRequest = logo.Width / scaleLogo;
                }
            };

        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
        }

        protected override async void OnAppearing()
        {

            // Nothing loads when the binding context is not a MasterViewModel.
            if (ViewModel == null) return;

            this.Title = string.Empty;
            ViewModel.Navigation = this.Navigation;

            await ViewModel.LoadAsync();
            ViewModel.logo = logo;
        }
    }
}
