using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatisfacaoPage : BasePage
    {
        SatisfacaoViewModel ViewModel => BindingContext as SatisfacaoViewModel;
        public SatisfacaoPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
    }
}
