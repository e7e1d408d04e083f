/*
 * Loads the compiled XAML layout of the voting page and exposes its binding context as a typed
 * view model.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VotacaoPage : BasePage
    {
        /// <summary>
        /// Yields null whenever the binding context is unset or another type.
        /// </summary>
        private VotacaoViewModel ViewModel => BindingContext as VotacaoViewModel;

        public VotacaoPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
    }
}
