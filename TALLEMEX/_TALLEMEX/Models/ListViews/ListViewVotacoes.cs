/*
 * Two plain row models: ListRadio pairs a position with item text for a radio-style choice, and
 * ListVotacoes carries one award option with its ids, category, image, name, description and two
 * flags, VotoLiberado and TextoInformativo.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models.ListViews
{
    public class ListRadio
    {
        public int positionchecks { get; set; }
        public string itemchecks { get; set; }
    }
    public class ListVotacoes
    {
        public int IdPremio { get; set; }
        public int CodigoPremio { get; set; }
        public string Opcao { get; set; }
        public string CategoriaPremio { get; set; }
        public string ImagemPremio { get; set; }
        public string NomePremio { get; set; }
        public string Descricao { get; set; }
        public bool VotoLiberado { get; set; }
        public bool TextoInformativo { get; set; }
    }
}
