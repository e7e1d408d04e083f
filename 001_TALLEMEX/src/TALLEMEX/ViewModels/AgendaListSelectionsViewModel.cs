using System.Threading.Tasks;

namespace TALLEMEX.ViewModels
{
    public class AgendaListSelectionsViewModel : BaseViewModel
    {
        public override Task LoadAsync()
        {
            return base.LoadAsync();
        }
    }
}
