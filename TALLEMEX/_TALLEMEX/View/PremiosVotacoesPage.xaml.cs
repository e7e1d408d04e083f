/*
 * Builds the awards-and-votes page from its markup and exposes the markup's binding context as a
 * typed view model.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace _TALLEMEX.View
{
    public partial class PremiosVotacoesPage : BasePage
    {
        /// <summary>
        /// Yields null when the binding context is unset or another type.
        /// </summary>
        private PremiosVotacoesViewModel ViewModel => BindingContext as PremiosVotacoesViewModel;
        public PremiosVotacoesPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which supplies the context being read here.
            BindingContext = ViewModel;
        }
    }
}
