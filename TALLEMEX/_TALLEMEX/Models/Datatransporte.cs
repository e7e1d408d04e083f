/*
 * One transport leg of Hospedagens.
 */

namespace _TALLEMEX.Models
{
    public class Datatransporte
    {
        public string companhiaaereanome { get; set; }
        public string aeroportopartidanome { get; set; }
        /// <summary>
        /// Both dates are plain strings, with no parsing or checking here; the leg is a plain
        /// class, not a ModelBackup.
        /// </summary>
        public string datamovimentacao { get; set; }
        public string datatransfer { get; set; }
        public string tipotransportenome { get; set; }
    }
}
