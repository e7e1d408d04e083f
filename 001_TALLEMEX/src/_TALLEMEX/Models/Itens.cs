/*
 * One question or answer item of the satisfaction survey; Resposta holds the answer given
 * ("X" for a chosen option, "1".."5" for a rating).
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
    }
}
