/*
 * One stand of the stands map, with its place in the grid and whether the user visited it.
 */
using Xamarin.Forms;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class StandsModel : ModelBackup
    {
        public int codigocota { get; set; }
        public string nomeempresa { get; set; }
        public string img { get; set; }
        public bool lido { get; set; }
        public bool possuimultiplo { get; set; }
        public bool possuistand { get; set; }
        public bool logotipopatrocinador { get; set; }
        public int rowposition { get; set; }
        public int columnposition { get; set; }
        public int widthImage { get; set; }
        public Thickness makerMargin { get; set; }
        public bool visitarstandsColor { get; set; }
        public bool visitastandColor { get; set; }
        public double visitastandOpacity { get; set; }
    }
}
