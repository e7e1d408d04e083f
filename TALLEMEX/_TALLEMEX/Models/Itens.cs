/*
 * One question or answer item of the satisfaction survey; Resposta holds the answer given
 * ("X" for a chosen option or grade, the text for a written answer).
 */
namespace _TALLEMEX.Models
{
    public class Itens
    {
        public int codigoitem { get; set; }
        public int tipopergunta { get; set; }
        public string tituloitem { get; set; }
        public string TituloPergunta { get; set; }
        public string Resposta { get; set; }

        // The rating item (NotaTemplate): the chosen grade shows the chosen answer's image and its title
        public bool ImagemVotoAtiva => Resposta == "X";
        public string ImagemVoto => ImagemVotoAtiva ? "radio_button.png" : "radio_button_grey.png";
    }
}
