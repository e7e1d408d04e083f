/*
 * A guest, or a company with its guests, in the grouped guests list.
 */
using System.Collections.Generic;
using System.Linq;
using _TALLEMEX.Service;
using Xamarin.Forms;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// A ModelBackup-derived row whose only computed member, IsCheckin, comes from the
    /// Participantes list, while the rest are settable fields.
    /// </summary>
    public class ParticipantesAgrupados : ModelBackup
    {
        public int CodigoCotaConvidado { get; set; }
        public bool Empresa { get; set; }
        public string NomePessoaEmpresa { get; set; }
        public string NomeFantasia { get; set; }
        public string Img { get; set; }
        public string ImgTipoConvidado { get; set; }
        public Color ColorTpConvidado { get; set; }
        public List<Participantes> Participantes { get; set; }
        /// <summary>
        /// Gives 1.0 when at least one listed guest has CheckIn set, else 0.5. A null or empty list
        /// gives 0.5.
        /// </summary>
        public double IsCheckin
        {
            get { return Participantes != null && Participantes.Any(p => p.CheckIn) ? 1.0 : 0.5; }
        }
        public bool BoolFourTrobaNow { get; set; }
        public string FourTrobaNow { get; set; }
    }
}
