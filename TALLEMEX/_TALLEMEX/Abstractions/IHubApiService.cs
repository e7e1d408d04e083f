/*
 * Declares the data calls behind the app's features: event data, agenda and activities, lodging,
 * participants, sponsors and stands, voting, satisfaction surveys, login and SMS, personal data,
 * notifications, contact and card exchange, app version and terms. Every call except EventoAtual
 * returns a Task, and UserDetail is a settable Login held alongside them. Results come back as
 * typed models, plain strings, booleans or dictionaries depending on the call, so callers must
 * check each signature to see how success is reported.
 */
using _TALLEMEX.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace _TALLEMEX.Abstractions
{
    public interface IHubApiService
    {
        /// <summary>
        /// Same Login type that PostLoginAsync and PostUserQR return.
        /// </summary>
        Login UserDetail { get; set; }
        /// <summary>
        /// Evento atual
        /// </summary>
        /// <returns></returns>
        Eventos EventoAtual();

        /// <summary>
        /// Retrieves the agenda of the user asynchronously
        /// </summary>
        /// <param name="acompanhante">Whether user is acompanhante or not.</param>
        /// <returns>Awaitable</returns>
        Task<IEnumerable<Agenda>> GetAgendaUserAsync(int acompanhante);
        /// <summary>
        /// Retrieves the activities of event asynchronously.
        /// </summary>
        /// <returns>Awaitable.</returns>
        Task<IEnumerable<AtividadeDetails>> GetActivitiesAsync();
        /// <summary>
        /// Posts one activity and answers with a plain string rather than a model.
        /// </summary>
        Task<string> PostActivitiesAsync(AtividadeDetails atv);
        Task<IEnumerable<Eventos>> GetEventosAsync();
        Task<InformacoesEvento> GetInformacaoEventosAsync();
        Task<Hospedagens> GetDataHospedagemAsync();
        Task<IEnumerable<Participantes>> GetParticipantesAsync();

        Task<ReportModelGustsResult> GetReportGuestsAsync();
        Task<string> InsertReportGuestsOptInAsync();
        Task<AppUserModel> GetParticipantesUsuarioAsync();
        Task<IEnumerable<PatrocinadoresAgrupados>> GetPatrocinadoresAgrupadosAsync();
        Task<Cota> GetPatrocinadorAsync(int codigoCotaEve);
        Task<IEnumerable<StandsModel>> GetStandsAsync();
        Task<string> PostStandsAsync(string empresastand);
        /// <summary>
        /// cases defaults to an empty string, so callers may omit it.
        /// </summary>
        Task<IEnumerable<DataMateria>> GetCasesSucessoAsync(string cases = "");
        Task<PremiosVotacoes> GetPremiosVotacoesAsync();

        /// <summary>
        /// Sends the award code with the chosen candidates; the reply carries a message and a
        /// status flag.
        /// </summary>
        Task<VotacaoRestReturn> PostVotacaoAsync(int codigopremiacao, List<Concorrente> candidatos);
        Task<SatisfacaoModel> GetSatisfacaoAsync();
        /// <summary>
        /// Survey answers travel as string-to-string pairs.
        /// </summary>
        Task<string> PostSatisfacaoAsync(Dictionary<string, string> respostas);
        Task<Fraterno> GetFraternoUserRankingAsync();
        Task<Login> PostLoginAsync(string Email, string Password);
        Task<SMSModel> GetTokenSMSAsync();
        Task<SendSMSModel> PostSMSAsync(string numeroSMS, string msg);
        Task<Login> PostUserQR(string url);
        Task<SMSUserModel> PostUserSMS(string telefone);
        Task<DadosPessoais> GetDadosPessoaisAsync();
        /// <summary>
        /// Every parameter has a default (empty string, zero, null stream), so callers may name
        /// only the ones they supply.
        /// </summary>
        Task<bool> PostMeusDadosAsync(string cartaocor = "", int codigopessoa = 0, Stream img = null, string celularusuario = "", string apelidopessoa = "");
        Task<bool> PostRecoveryEmail(string emailUsuario);
        Task<IEnumerable<Ensalamento>> GetEnsalamentoAsync();
        Task<Eventos> GetEventoAsync();
        /// <summary>
        /// Notification ids are strings here and in the markup call, but UpdateLidaMensagensAsync
        /// takes a list of ints.
        /// </summary>
        Task<bool> PostRemoveNotificationFromMyList(string IdMsg);
        Task<IEnumerable<NotificationsModel>> GetMyMessagesAsync();
        Task<bool> PostMarkupNotificationFromMyList(string IdMsg);
        /// <summary>
        /// Insert and remove both take the push token and the user code, passed as strings.
        /// </summary>
        Task<bool> InsertNotificationBaseAsync(string tokenAzure, string CodigoUsuario);
        Task<bool> RemoveUserNotificationBaseAsync(string tokenAzure, string CodigoUsuario);
        Task<NotificationsConfigs> GetNotificationConfigsAsync();
        Task<string> UpdateNotificationConfigsAsync(NotificationsConfigs notifyConfig);
        Task<bool> PostPushNotification(NotificacaoModel notificationModel);
        Task<string> InsertNotificationConfigsAsync();
        Task<IEnumerable<Contato>> GetContatosAsync();
        /// <summary>
        /// Recipient codes are passed as strings; the second overload also takes the
        /// NotificationsModel involved.
        /// </summary>
        Task<Dictionary<int, string>> PostTrocaCartaoAsync(string codigoconvidadodestinatarios, string codigousuariodestinatarios);
        Task<Dictionary<int, string>> PostTrocaCartaoAsync(NotificationsModel NotificationDetail, string codigoconvidadodestinatarios, string codigousuariodestinatarios);
        Task<byte[]> GetFileByteArray(string url);
        Task<string> UpdateLidaMensagensAsync(List<int> idmensagemlista);
        Task<bool> GetPesquisaRespondida();
        Task<IEnumerable<Contato>> GetConvitesAsync();
        Task<VotacaoRestReturn> UpdateContatoBloquadoAsync(int codigoconvidadodestinatario);
        /// <summary>
        /// Takes a locally kept blocked flag alongside the recipient code.
        /// </summary>
        Task<bool> GetIsBlockedAsync(int codigousuariodestinatario, bool bloqueadoBackup);
        Task<string> PostTrocaCartaoQrCodeAsync(string qrcode);
        Task<IEnumerable<AtividadeTecnica>> GetAtividadesTecnicasAsync();
        Task<bool> URLExists(string url);
        /// <summary>
        /// Returns a double rather than a date type.
        /// </summary>
        Task<double> GetInicioUltimaAtividadeAsync();
        Task<IEnumerable<ParticipantesAgrupados>> GetParticipantesAgrupadosAsync();
        Task<string> InsertAcceptsContactUserAsync(AcceptContactUser actualacceptUser);
        Task<AcceptContactUser> GetAcceptContactUserAsync();
        /// <summary>
        /// Returns the VersionAppModel record with its code, name and notes.
        /// </summary>
        Task<VersionAppModel> GetVersionAppAsync();
        Task<string> InsertGuestsOptInUseTermAsync();
        Task<UserTermAppModel> GetOptinUserTermAppAsync();
        Task<IEnumerable<SemanaConhecimento>> GetSemanasConhecimento();
    }
}
