/*
 * Builds the page from its compiled markup and exposes its binding context as the detail view
 * model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticipantesDetailPage : BasePage
    {
        /// <summary>
        /// Yields null when the binding context is unset or another type.
        /// </summary>
        ViewModels.ParticipantesDetailViewModel ViewModel => this.BindingContext as ViewModels.ParticipantesDetailViewModel;

        public ParticipantesDetailPage()
        {
            InitializeComponent();
        }
    }
}
