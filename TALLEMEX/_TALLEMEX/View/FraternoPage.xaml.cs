/*
 * Fills the two named labels with translated fixed texts through the view model's TranslateString,
 * gives the view model this page's Navigation, then awaits its LoadAsync; with no
 * FraternoViewModel as BindingContext, appearing does nothing.
 */
using System;
using _TALLEMEX.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FraternoPage : BasePage
    {
        public FraternoPage()
        {
            InitializeComponent();
        }

        FraternoViewModel ViewModel { get => BindingContext as FraternoViewModel; }

        private void BackPageCommand_Tapped(object sender, EventArgs e)
        {

            this.Navigation.PopAsync();
        }

        protected async override void OnAppearing()
        {
            if (ViewModel == null) return;

            // TranslateString is shared by both texts, so each Text must be set just before its
            // traducao is read.
            ViewModel.TranslateString.Text = "No Programa Fraterno, quanto mais você participa de nossos eventos e canais de conteúdo, mais pontos você acumula, que são convertidos automaticamente em doações para instituições carentes.";
            fraternoTopoLabel.Text = ViewModel.TranslateString.traducao;

            ViewModel.TranslateString.Text = "Confira todas as instituições já beneficiadas pelo programa e outras informações em nosso portal.";
            fraternodownlabel.Text = ViewModel.TranslateString.traducao;

            // Set before LoadAsync so loading can navigate.
            ViewModel.Navigation = Navigation;
            await ViewModel.LoadAsync();
        }

    }
}
