/*
 * One activity of the event (list "atividadesEvento") and the guest's enrolment in it.
 */
using System;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// DataInicio and DataTermino are plain DateTime with no offset, unlike Agenda.
    /// </summary>
    public class AtividadeDetails : ModelBackup
    {
        public int CodigoAtividade { get; set; }
        public string Acao { get; set; }
        public string Nome { get; set; }
        public string Local { get; set; }
        public string TipoAtividade { get; set; }
        public DateTime DataInicio { get; set; }
        public DateTime DataTermino { get; set; }
        public string DiaSemana { get; set; }
        public int NumeroMaxParticipantes { get; set; }
        /// <summary>
        /// TotalParticipantes and NumeroMaxParticipantes are independent values; nothing here keeps
        /// one below the other.
        /// </summary>
        public int TotalParticipantes { get; set; }
        public string ConfirmacaoAtividade { get; set; }
        public bool PresencaConvidado { get; set; }
        public double ActivitieOpacity { get; set; }
        /// <summary>
        /// Gives hours and minutes only, on a 24-hour clock; the date part is dropped.
        /// </summary>
        public string ShowDisplayStartEndTime
        {
            get
            {
                // If either end is an unset DateTime, the text is empty rather than showing a
                // midnight time such as "00:00 - 15:30".
                if (DataInicio == default || DataTermino == default)
                    return string.Empty;
                return DataInicio.ToString("HH:mm") + " - " + DataTermino.ToString("HH:mm");
            }
        }
    }
}
