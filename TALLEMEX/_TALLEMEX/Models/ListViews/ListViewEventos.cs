/*
 * Group model for a grouped list: Titulo heads the group and the collection holds the Eventos
 * items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace _TALLEMEX.Models.ListViews
{
    public class ListViewEventos : ObservableCollection<Eventos>
    {
        public bool ConnectionResponse { get; set; }
        public string Titulo { get; }
        public List<Eventos> Eventos { get; set; }

    
        public ListViewEventos(string titulo)
        {
            Titulo = titulo;
        }

        /// <summary>
        /// Items are copied into the collection, so later edits to Eventos do not reach it; the
        /// title-only constructor leaves Eventos null.
        /// </summary>
        public ListViewEventos(string titulo, List<Eventos> listsource)
            : base(listsource)
        {
            Titulo = titulo;
            Eventos = listsource;
        }
    }
}
