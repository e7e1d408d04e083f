/*
 * A sponsor quota: the company, its logo, files and talk texts.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class Cota : ModelBackup
    {
        public int codigocota { get; set; }
        public string nomeempresa { get; set; }
        public string logo { get; set; }
        public string arquivo { get; set; }
        public string flyer { get; set; }
        public string briefingatividade { get; set; }
        public string temapalestra { get; set; }
        public string textoinstitucional { get; set; }
    }
}
