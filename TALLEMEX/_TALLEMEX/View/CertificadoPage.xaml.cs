/*
 * Code-behind for the certificate page, whose XAML binds buttons and loading overlay to the
 * binding context.
 */
using Xamarin.Forms.Xaml;
using _TALLEMEX.ViewModels;

namespace _TALLEMEX.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CertificadoPage : BasePage
	{
		private CertificadoViewModel ViewModel
		{
			// Yields null when BindingContext is unset or holds another type.
			get { return BindingContext as CertificadoViewModel; }
		}

		public CertificadoPage()
		{
			BindingContext = ViewModel;
			InitializeComponent();
		}
	}
}
