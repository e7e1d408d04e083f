/*
 * A notification of the user's inbox, as the server lists it or as a push brings it.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// Mixes received fields (IdMsg plus strings) with the layout values AppWidth and
    /// RelativeListNotification on one record.
    /// </summary>
    public class NotificationsModel : ModelBackup
    {
        public int IdMsg { get; set; }
        public string Titulo { get; set; }
        public string Mensagem { get; set; }
        public string SubMensagem { get; set; }
        public string AbrirPagina { get; set; }
        public string TipoDeNotificacao { get; set; }
        public string MSGStatus { get; set; }
        public string CodigoEvento { get; set; }
        public string Evento { get; set; }
        /// <summary>
        /// DataReceivedPush and dataatt are strings, not DateTime, so this record does no date
        /// parsing or checking.
        /// </summary>
        public string DataReceivedPush { get; set; }
        public string urlLink { get; set; }
        public string urlImg { get; set; }
        public string usersremove { get; set; }
        public string userssend { get; set; }
        public string dataatt { get; set; }
        /// <summary>
        /// VerificaAbertura starts false until set.
        /// </summary>
        public bool VerificaAbertura { get; set; }
        public int AppWidth { get; set; }
        public double RelativeListNotification { get; set; }
    }
}
