/*
 * Group model for the activities list: Titulo and SubTitulo head the group and the collection
 * holds the days.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace _TALLEMEX.Models
{
    public class ListViewAtividades : ObservableCollection<Atividade>
    {
        public string Titulo { get; }
        public string SubTitulo { get; }

        public ListViewAtividades(string titulo, string subTitulo, IEnumerable<Atividade> itens)
            : base(itens)
        {
            Titulo = titulo;
            SubTitulo = subTitulo;
        }
    }
}
