/*
 * The hotel part of Hospedagens.
 */

namespace _TALLEMEX.Models
{
    public class Datahospedagem
    {
        public string nomehotel { get; set; }
        public string numeroreal { get; set; }
        /// <summary>
        /// Check-in and check-out are plain strings; this model does no date parsing or checking.
        /// </summary>
        public string datacheckin { get; set; }
        public string datacheckout { get; set; }
        public string mapahotel { get; set; }
    }
}
