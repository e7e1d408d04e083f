/*
 * Loads the compiled XAML agenda-detail layout, whose bindings all read from the page's binding
 * context.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AgendaDetailPage : BasePage
    {
        /// <summary>
        /// Null whenever the binding context is not an AgendaDetailViewModel.
        /// </summary>
        AgendaDetailViewModel ViewModel => BindingContext as AgendaDetailViewModel;
        public AgendaDetailPage ()
		{
			InitializeComponent ();
			BindingContext = ViewModel;
		}

	}
}
