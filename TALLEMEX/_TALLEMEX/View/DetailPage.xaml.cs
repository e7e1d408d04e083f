/*
 * Code-behind for a detail page that loads its XAML, exposes named elements through public fields
 * and properties, and resizes the theme logo once its image loads. A tap handler forwards to the
 * view model's Nota1Command.
 */
using System;
using FFImageLoading.Args;
using FFImageLoading.Forms;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : BasePage
    {
        public Frame frameInformacoes;
        public Frame detailButton;

        DetailViewModel ViewModel => BindingContext as DetailViewModel;

        public Grid GridButtons { get; set; }
        public StackLayout stackPesquisa { get; set; }
        public StackLayout StackPrincipalInfo { get; set; }

        public DetailPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            GridButtons = GridButtonsMain;
            stackPesquisa = StackPesquisaView;
            StackPrincipalInfo = stackPrincipalInfo;
            frameInformacoes = FrameInformacoes;
            detailButton = ButtonAgenda;

            logoTema.Success += (sender, e) =>
            {
                try
                {
                    // Keeps the image's proportions at screen width minus 10, e.g. a 400×200 image
                    // gives ratio 2, so a 370-wide screen gets height 180.
                    double imageRatio = e.ImageInformation.OriginalWidth / (double)e.ImageInformation.OriginalHeight;
                    logoTema.HeightRequest = ((App.ScreenWidth - 10) / imageRatio);
                }
                catch
                {
                    // If reading the image information throws, the logo falls back to a square of
                    // that width.
                    logoTema.HeightRequest = (App.ScreenWidth - 10);
                }
            };
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Passes the page itself as the command parameter.
            ViewModel.Nota1Command.Execute(this);
        }
    }
}
