/*
 * The event's satisfaction survey ("data").
 */
using System.Collections.Generic;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class SatisfacaoModel : ModelBackup
    {
        public int codigopesquisa { get; set; }
        public string textoapresentacao { get; set; }
        public List<PerguntaSatisfacao> perguntas { get; set; }
    }

    /// <summary>One question of the survey and its options (one item without options for a written answer).</summary>
    public class PerguntaSatisfacao
    {
        public int codigopergunta { get; set; }
        public string titulopergunta { get; set; }
        public int tipopergunta { get; set; }
        public List<Itens> itens { get; set; } = new List<Itens>();
    }
}
