/*
 * A candidate of an award and the vote categories it runs in.
 */

namespace _TALLEMEX.Models
{
    /// <summary>
    /// Unlike most models here, it does not derive from ModelBackup.
    /// </summary>
    public class Concorrente
    {
        public int codigoconvidado { get; set; }
        public int codigocase { get; set; }
        public int codigocotaeve { get; set; }
        public int categoriavoto { get; set; }
        public string nomepessoa { get; set; }
        public string nomeempresa { get; set; }
        public string titulomateria { get; set; }
        public string imagemempresa { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// The six votacao flags are separate bools, so one candidate can be marked in several
        /// categories at once; categoriavoto is a single int held beside them.
        /// </summary>
        public bool votacaoempresadestaque { get; set; }
        public bool votacaodestaqueinovacao { get; set; }
        public bool votacaodestaqueshowcase { get; set; }
        public bool votacaonotabileinovacao { get; set; }
        public bool votacaonotabilenetworking { get; set; }
        public bool votacaonotabileshowcase { get; set; }
    }
}
