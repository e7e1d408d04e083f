/*
 * Group model for the survey page: one question, its type and title; the collection holds its
 * items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace _TALLEMEX.Models
{
    public class ListViewGroupPerguntas : ObservableCollection<Itens>
    {
        public int TipoPergunta { get; }
        public string TituloPergunta { get; }

        public ListViewGroupPerguntas(int tipoPergunta, string tituloPergunta, IEnumerable<Itens> itens)
            : base(itens)
        {
            TipoPergunta = tipoPergunta;
            TituloPergunta = tituloPergunta;
        }
    }
}
