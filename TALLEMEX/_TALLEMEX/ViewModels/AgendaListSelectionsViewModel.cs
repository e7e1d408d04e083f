/*
 * A view model that only defers loading to the BaseViewModel implementation.
 */
using System.Threading.Tasks;

namespace _TALLEMEX.ViewModels
{
    public class AgendaListSelectionsViewModel : BaseViewModel
    {
        public override Task LoadAsync()
        {
            return base.LoadAsync();
        }
    }
}
