/*
 * One event of the user (list "eventos"), with the user's own codes in it; eventoatual marks the current one.
 */
using System;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class Eventos : ModelBackup
    {
        public int codigoevento { get; set; }
        public int codigousuario { get; set; }
        public int codigoconvidado { get; set; }
        /// <summary>
        /// Kept as plain ints rather than the Enums types, so any code the server sends is held
        /// without checking.
        /// </summary>
        public int tipoconvidado { get; set; }
        public int tipoevento { get; set; }
        public int codigocota { get; set; }
        public int situacaoevento { get; set; }
        public int anoedicao { get; set; }
        public string nomeevento { get; set; }
        public string cortitulos { get; set; }
        public string cortextos { get; set; }
        public string logotipo { get; set; }
        public string logotema { get; set; }
        public string local { get; set; }
        public string pais { get; set; }
        public string paisrealizacao { get; set; }
        public string tituloapresentacao { get; set; }
        public string emailusuario { get; set; }
        /// <summary>
        /// eventoatual, eventoAtivo and IsCurrentEvent are three separate flags; nothing in this
        /// class derives one from another.
        /// </summary>
        public bool eventoatual { get; set; }
        public bool eventoAtivo { get; set; }
        public bool IsCurrentEvent { get; set; }
        public bool IsValidDataCheckin { get; set; }
        public bool certificado { get; set; }
        /// <summary>
        /// C# is case-sensitive, so DataInicio and datainicio are distinct members, and so are
        /// DataTermino and datatermino. Setting one does not change the other.
        /// </summary>
        public DateTime DataInicio { get; set; }
        public DateTime DataTermino { get; set; }
        public string datainicio { get; set; }
        public string datatermino { get; set; }
    }
}
