/*
 * Code-behind for a page whose view model is whatever BindingContext holds, read back through a
 * typed property.
 */
using _TALLEMEX.Models;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtividadePage : BasePage
    {
        /// <summary>
        /// Yields null whenever BindingContext is unset or holds another type.
        /// </summary>
        private AtividadeViewModel ViewModel => BindingContext as AtividadeViewModel;

  
        public AtividadePage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
    

    }
}
