/*
 * A technical activity of the event ("conteudo"): talk, speaker, briefing, picture and PDF.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class AtividadeTecnica : ModelBackup
    {
        public string nomeatividade { get; set; }
        public string nomepalestrante { get; set; }
        public string temapalestra { get; set; }
        public string briefingatividade { get; set; }
        public string img { get; set; }
        public bool uploadimagem { get; set; }
        public string pdf { get; set; }

        /// <summary>
        /// Declaring the three-argument constructor removes the implicit parameterless one. This
        /// empty one is written out for code that builds the object and then sets properties, such
        /// as JSON deserialisation.
        /// </summary>
        public AtividadeTecnica()
        {
        }

        /// <summary>
        /// Sets only the three texts; briefingatividade, img and pdf stay null and uploadimagem
        /// stays false.
        /// </summary>
        public AtividadeTecnica(string nomeatividade, string temapalestra, string nomepalestrante)
        {
            this.nomeatividade = nomeatividade;
            this.temapalestra = temapalestra;
            this.nomepalestrante = nomepalestrante;
        }
    }
}
