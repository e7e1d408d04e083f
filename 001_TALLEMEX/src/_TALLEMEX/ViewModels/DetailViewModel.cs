/*
 * The home screen of the current event (DetailPage): the main shell, the side menu's
 * "Principal" and an event change open it with the event.
 */
using System.Windows.Input;
using _TALLEMEX.Models;

namespace _TALLEMEX.ViewModels
{
    public class DetailViewModel : BaseViewModel
    {
        public ICommand Nota1Command { get; set; }

        public DetailViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
            EventLogo = eventoAtual?.logotipo;
        }
    }
}
