/*
 * Code-behind for a compiled XAML page that loads its markup and reads its binding context as a
 * ContatosConviteViewModel.
 */
using _TALLEMEX.UI.Controls;
using _TALLEMEX.ViewModels;
using Plugin.Multilingual;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContatosConvitePage : BasePage
    {
        ContatosConviteViewModel ViewModel
        {
            // The as-cast yields null when no binding context is set or it holds another type.
            get { return BindingContext as ContatosConviteViewModel; }
        }

        public ContatosConvitePage()
        {
            InitializeComponent();
            this.BindingContext = ViewModel;
        }

    }
}
