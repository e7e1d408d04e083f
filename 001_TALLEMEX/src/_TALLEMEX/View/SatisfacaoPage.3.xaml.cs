using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using _TALLEMEX.Resources;
using _TALLEMEX.ViewModel;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatisfacaoPage : BasePage
    {
        public SatisfacaoPage()
        {
            InitializeComponent();

            
        }


    }
}
