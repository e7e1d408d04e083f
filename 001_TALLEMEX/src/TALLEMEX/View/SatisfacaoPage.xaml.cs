using TALLEMEX.Controller;
using TALLEMEX.Model;
using TALLEMEX.Resources;
using TALLEMEX.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatisfacaoPage: BasePage
    {
        public SatisfacaoPage()
        {
            InitializeComponent();
            SatisfacaoPageView.BindingContext = new SatisfacaoPageViewModel();
        }       
    }
}
