/*
 * Group model for the seating list: one session, its header and whether it is going on now; the
 * collection holds its guests.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace _TALLEMEX.Models
{
    public class ListViewEnsalamento : ObservableCollection<Participantes>
    {
        public string Titulo { get; }
        public bool AtividadeAtual { get; }

        public ListViewEnsalamento(string titulo, bool atividadeAtual, IEnumerable<Participantes> itens)
            : base(itens)
        {
            Titulo = titulo;
            AtividadeAtual = atividadeAtual;
        }
    }
}
