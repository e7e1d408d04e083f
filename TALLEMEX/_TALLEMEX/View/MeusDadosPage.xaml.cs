/*
 * Page whose code-behind loads its XAML layout and reads its binding context as a
 * MeusDadosViewModel.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeusDadosPage : BasePage
    {
        /// <summary>
        /// Yields null whenever the binding context is not a MeusDadosViewModel, because the as
        /// cast returns null rather than throwing.
        /// </summary>
        private MeusDadosViewModel ViewModel => BindingContext as MeusDadosViewModel;
        public MeusDadosPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
    }
}
