/*
 * Builds the survey page from its XAML and gives the SatisfacaoPageView element a new
 * SatisfacaoPageViewModel as its context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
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
