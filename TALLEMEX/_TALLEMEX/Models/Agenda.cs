/*
 * One session of the event's agenda ("dataAgenda"), with the colours and flags the agenda list
 * sets on it.
 */
using System;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// Unlike AtividadeDetails, the times here are DateTimeOffset, and the two computed properties
    /// below read the clock or format the values on each call rather than storing a result.
    /// </summary>
    public class Agenda : ModelBackup
    {
        public string NomeAtividade { get; set; }
        public string TituloDescricao { get; set; }
        public string Descricao { get; set; }
        public string Categoria { get; set; }
        public string Local { get; set; }
        public string Mapa { get; set; }
        public string DiaSemana { get; set; }
        public string NomeGrupo { get; set; }
        public string CorGrupo { get; set; }
        public string ColorItem { get; set; }
        public string LogoPatrocinador { get; set; }
        public string NomePatrocinador { get; set; }
        public string FourTroba { get; set; }
        public DateTimeOffset DataInicio { get; set; }
        public DateTimeOffset DataTermino { get; set; }
        public DateTimeOffset dataAtualizacao { get; set; }
        public int CodigoCota { get; set; }
        public double OpacityCell { get; set; }
        public double version { get; set; }
        public bool IsPat { get; set; }
        public bool IsLast { get; set; }
        public bool BoolFourTroba { get; set; }

        /// <summary>
        /// Both ends are inclusive: a session from 09:00 to 10:00 still counts as current at
        /// exactly 10:00. DateTimeOffset compares instants, so sessions stored with different
        /// offsets sit on the same timeline as local Now.
        /// </summary>
        public bool IsCurrent
        {
            get { return DataInicio <= DateTimeOffset.Now && DataTermino >= DateTimeOffset.Now; }
        }

        /// <summary>
        /// Gives 24-hour times in each value's own offset, not converted to the device's zone, e.g.
        /// "14:05 - 15:30".
        /// </summary>
        public string ShowDisplayStartEndTime
        {
            get { return DataInicio.ToString("HH:mm") + " - " + DataTermino.ToString("HH:mm"); }
        }
    }
}
