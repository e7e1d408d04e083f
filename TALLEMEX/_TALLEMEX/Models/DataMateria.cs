/*
 * A news article or success case (list "dataMaterias").
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class DataMateria : ModelBackup
    {
        public string titulomateria { get; set; }
        public string chamadamateria { get; set; }
        public string textomateria { get; set; }
        public string imagem { get; set; }
        /// <summary>
        /// These flags sit beside imagem and pdf; nothing here ties a flag to whether its field is
        /// filled.
        /// </summary>
        public bool materiacomimagem { get; set; }
        public bool materiacompdf { get; set; }
        public string pdf { get; set; }
        /// <summary>
        /// The publication date is kept as text, so this model does no date parsing or culture
        /// formatting.
        /// </summary>
        public string datapublicacaotexto { get; set; }
    }
}
