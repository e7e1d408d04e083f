/*
 * Code-behind for the sponsor detail page; it builds the compiled XAML layout, whose bindings read
 * the view model.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
	/* Detalhe do Patrocinador
	*/
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailPatrocinadorPage : BasePage
	{
		/// <summary>
		/// Yields null whenever BindingContext is not a DetailPatrocinadorViewModel.
		/// </summary>
		private ViewModels.DetailPatrocinadorViewModel ViewModel => BindingContext as ViewModels.DetailPatrocinadorViewModel;
		public DetailPatrocinadorPage()
		{
			InitializeComponent();
			BindingContext = ViewModel;
		}
	}
}
