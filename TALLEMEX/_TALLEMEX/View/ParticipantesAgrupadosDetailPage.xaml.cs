/*
 * Code-behind for a compiled XAML page that reads its binding context back as the detail view
 * model through a private property.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticipantesAgrupadosDetailPage : BasePage
    {
        private ParticipantesAgrupadosDetailViewModel ViewModel
        {
            // The as cast gives null, not an exception, when the binding context is unset or of
            // another type.
            get { return BindingContext as ParticipantesAgrupadosDetailViewModel; }
        }

        public ParticipantesAgrupadosDetailPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
    }
}
