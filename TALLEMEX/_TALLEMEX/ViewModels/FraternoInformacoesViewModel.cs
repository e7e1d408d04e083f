/*
 * Supplies the information page address, which LoadAsync assigns to the bindable InformacoesPage
 * property.
 */
using System.Threading.Tasks;

namespace _TALLEMEX.ViewModels
{
    public class FraternoInformacoesViewModel : BaseViewModel
    {
        #region variaveis e properties
        private string informacoesPage;
        public string InformacoesPage {
            get { return informacoesPage; }
            set { SetProperty(ref informacoesPage, value); }
        }
        #endregion

        public override Task LoadAsync()
        {
            // A fixed address, set again on every load.
            InformacoesPage = "http://events.example/fraterno/como-funciona-app/";

            return null;
        }
    }
}
