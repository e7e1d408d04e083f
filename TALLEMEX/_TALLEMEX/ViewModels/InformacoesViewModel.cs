/*
 * Shows the event's description and general information text, and warns when the device clock
 * looks wrong. The constructor takes the event's logo and title color. LoadAsync tries the service
 * when connected, falls back to the local backup, and compares the backed-up login date with the
 * current time.
 */
using _TALLEMEX.Models;
using System;
using System.Threading.Tasks;

namespace _TALLEMEX.ViewModels
{
    public class InformacoesViewModel : BaseViewModel
    {
        #region ATRIBUTOS
        string descricao;
        string informacaoTexto;
        string dateDeviceCheck;
        bool isDataDeviceAlert;
        #endregion

        #region PROPRIEDADES
        public string Descricao
        {
            get => descricao;
            set => SetProperty(ref descricao, value);
        }

        public string InformacaoTexto
        {
            get => informacaoTexto;
            set => SetProperty(ref informacaoTexto, value);
        }

        public string DateDeviceCheck
        {
            get => dateDeviceCheck;
            set => SetProperty(ref dateDeviceCheck, value);
        }

        public bool IsDataDeviceAlert
        {
            get => isDataDeviceAlert;
            set => SetProperty(ref isDataDeviceAlert, value);
        }
        #endregion

        public InformacoesViewModel(Eventos evento)
        {
            // A null event leaves EventoAtual, the logo and the color unset instead of throwing.
            if (evento != null)
            {
                EventoAtual = evento;
                EventLogo = evento.logotipo;
                EventColor = evento.cortitulos;
            }
        }

        /// <summary>
        /// Lê as informações do evento atual (ou o backup quando off-line) e avisa se a data do aparelho
        /// é anterior à do último login, sinal de relógio errado.
        /// </summary>
        public override async Task LoadAsync()
        {
            LoadingValues = true;

            InformacoesEvento informacoes = null;
            if (await ConnectionsService.VerifyConnect())
                informacoes = await HubService.GetInformacaoEventosAsync();
            // A reply without descricao counts as missing. If the backup is also empty, the ??
            // keeps the online reply, so its informacaotexto can still be shown.
            if (informacoes == null || string.IsNullOrEmpty(informacoes.descricao))
                informacoes = serviceBackup.ReadLastBackup<InformacoesEvento>() ?? informacoes;

            Descricao = informacoes?.descricao;
            InformacaoTexto = informacoes?.informacaotexto;

            var login = serviceBackup.ReadLastBackup<Login>();
            // With no backed-up login the alert stays off. A login date later than now turns it
            // on.
            IsDataDeviceAlert = login != null && login.datalogin > DateTime.Now;
            DateDeviceCheck = IsDataDeviceAlert ? "A data do seu aparelho parece errada, verifique a data e a hora nas configurações." : string.Empty;

            LoadingValues = false;
        }
    }
}
