using TALLEMEX.Models;
using TALLEMEX.UI.Controls;
using TALLEMEX.ViewModels;
using TALLEMEX.View.RegisterPerson;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtividadePage : BasePage
    {
        private AtividadeViewModel ViewModel => BindingContext as AtividadeViewModel;

  
        public AtividadePage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
    

    }
}
