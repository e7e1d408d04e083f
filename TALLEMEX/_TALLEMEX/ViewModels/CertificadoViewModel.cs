/*
 * Decides whether the participation certificate can be issued for an event and gates navigation to
 * it. Three conditions must hold together: the event allows certificates, the satisfaction survey
 * has been answered, and the last activity has started. Each of the three setters raises a change
 * for CertificadoDisponivel so the bound view re-evaluates it. LoadAsync refreshes these values
 * from the hub when online and shows an alert explaining why the certificate is not yet available.
 * EmitirCertificado checks the same three conditions again before opening the certificate modal.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.View;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class CertificadoViewModel : BaseViewModel
    {
        public string certificateTextTitle;
        public string searchSatisfactionButton;
        public string certificateButton;
        public bool pesquisaRespondida;
        public bool ultimaAtividadeIniciada;
        public Eventos eventoAtual;

        public ICommand ResponderPesquisaCommand => new Command(async () => await ResponderPesquisa());
        public ICommand EmitirCertificadoCommand => new Command(async () => await EmitirCertificado());

        /// <summary>
        /// These three text setters raise no change notification and are assigned only in the
        /// constructor.
        /// </summary>
        public string CertificateTextTitle { get => certificateTextTitle; set { certificateTextTitle = value; } }

        public string SearchSatisfactionButton { get => searchSatisfactionButton; set { searchSatisfactionButton = value; } }

        public string CertificateButton { get => certificateButton; set { certificateButton = value; } }

        public bool PesquisaRespondida
        {
            get => pesquisaRespondida;
            set { pesquisaRespondida = value; OnPropertyChanged(nameof(CertificadoDisponivel)); }
        }

        public bool UltimaAtividadeIniciada
        {
            get => ultimaAtividadeIniciada;
            set { ultimaAtividadeIniciada = value; OnPropertyChanged(nameof(CertificadoDisponivel)); }
        }

        public Eventos EventoAtual
        {
            get => eventoAtual;
            set { eventoAtual = value; OnPropertyChanged(nameof(CertificadoDisponivel)); }
        }

        /// <summary>
        /// True only when all three conditions hold. It is re-read whenever PesquisaRespondida,
        /// UltimaAtividadeIniciada or EventoAtual is set.
        /// </summary>
        public bool CertificadoDisponivel => EventoAtual.certificado && PesquisaRespondida && UltimaAtividadeIniciada;

        public CertificadoViewModel(Eventos eventoAtual)
        {
            // Assigning through the property raises the CertificadoDisponivel change right away.
            EventoAtual = eventoAtual;
            CertificateButton = ($"{TranslateString.TranslateText("Emitir certificado")}").ToUpper();
            CertificateTextTitle = $"{TranslateString.TranslateText("Certificado")}{Environment.NewLine}{TranslateString.TranslateText("de participação")}";
            SearchSatisfactionButton = $"{TranslateString.TranslateText("PESQUISA DE SATISFAÇÃO")}";
        }

        public override async Task LoadAsync()
        {
            var connection = await ConnectionsService.VerifyConnect();
            if (connection)
            {
                EventoAtual = await HubService.GetEventoAsync();
                var over = await HubService.GetPesquisaRespondida();
                PesquisaRespondida = over;
                // The value is a number of seconds added to the current UTC time. For example,
                // 5400 gives a moment 1h30 from now, which is shown as HH:mm and dd/MM/yyyy in the
                // alert below.
                var date = await HubService.GetInicioUltimaAtividadeAsync();
                var dataTimer = DateTime.UtcNow.AddSeconds(date);
                // A disabled certificate takes priority over the timing message. A non-negative
                // offset means the user must still wait, and only a negative offset sets
                // UltimaAtividadeIniciada, which is never reset to false here.
                if (!EventoAtual.certificado)
                    await DisplayAlertApp("Aviso", TranslateString.TranslateText("Certificado indisponível no momento."), "Ok");
                else if (date >= 0)
                    await DisplayAlertApp("Aviso", $"{TranslateString.TranslateText("É possível emitir o certificado após as")} {dataTimer.ToString("HH:mm")} {TranslateString.TranslateText("do dia")} {dataTimer.Date.ToString("dd/MM/yyyy")}.{Environment.NewLine}{TranslateString.TranslateText("Tente novamente mais tarde.")}", "Ok");
                else
                    UltimaAtividadeIniciada = true;
            }
            else
            {
                await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "OK");
            }
        }

        private async Task ResponderPesquisa()
        {
            await PushAsync<SatisfacaoViewModel>();
        }

        private async Task EmitirCertificado()
        {
            // The command does nothing unless the same three conditions as CertificadoDisponivel
            // hold, and it passes the current event to the detail modal.
            if (EventoAtual.certificado && PesquisaRespondida && UltimaAtividadeIniciada)
                await PushAsyncModal<CertificadoDetailViewModel>(EventoAtual);
        }

    }
}
