/*
 * The home screen of the current event (DetailPage): the main shell, the side menu's
 * "Principal" and an event change open it with the event.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.UI.Menu;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class DetailViewModel : BaseViewModel
    {
        public ICommand Nota1Command { get; set; }

        public ICommand AgendaCommand => new Command(async () => await PushAsync<AgendaViewModel>(0));

        //Botões da home do evento, escolhidos pelo tipo de evento e de convidado
        public ObservableCollection<DetailButtons> ButtonsDetail { get; set; } = new ObservableCollection<DetailButtons>();

        public string TextoPesquisa => TranslateString.TranslateText("Avalie o evento: Pesquisa de satisfação");

        public DetailViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
            EventLogo = eventoAtual?.logotipo;
            // Avaliação rápida na home: abre a pesquisa de satisfação
            Nota1Command = new Command(async () => await PushAsync<SatisfacaoViewModel>());
        }

        public override Task LoadAsync()
        {
            if (EventoAtual != null)
            {
                ButtonsDetail = new DetailItemsButtons().GetButtonsDetail(this, EventoAtual);
                OnPropertyChanged(nameof(ButtonsDetail));
            }
            return Task.CompletedTask;
        }
    }
}
