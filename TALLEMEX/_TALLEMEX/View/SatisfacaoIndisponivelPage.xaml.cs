/*
 * Each time the page appears, it loads its view model, sets the button caption from the view
 * model's translated string and gives the view model the page's navigation. All of this is skipped
 * when no such view model is bound.
 */
using _TALLEMEX.UI.Util;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SatisfacaoIndisponivelPage : BasePage
    {
        private SatisfacaoIndisponivelViewModel ViewModel
        {
            // Null when the binding context is unset or of another type.
            get { return BindingContext as SatisfacaoIndisponivelViewModel; }
        }
        public SatisfacaoIndisponivelPage ()
		{
			InitializeComponent ();
            BindingContext = ViewModel;
		}

        protected override async void OnAppearing()
        {
            if (ViewModel == null) return;
            await ViewModel.LoadAsync();

            // Set only after loading finishes; ToUpper yields "VOLTAR A HOME".
            ViewModel.TranslateString.Text = "Voltar a Home".ToUpper();
            EnviarButton.Text = ViewModel.TranslateString.traducao;

            ViewModel.Navigation = Navigation;
        }
    }
}
