/*
 * Groups Hospedagens under a TipoCheck heading for a grouped list, with the collection holding the
 * items.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using _TALLEMEX.UI.Controls;

namespace _TALLEMEX.Models.ListViews
{
    public class ListViewHospedagens : ObservableCollection<Hospedagens>
    {
        public string TipoCheck { get; }
        public List<Hospedagens> Check { get; set; }
        public ListViewHospedagens(string tipoCheck)
        {
            TipoCheck = tipoCheck;
        }

        /// <summary>
        /// Items are copied into the collection, so later edits to Check do not reach it; the other
        /// constructor leaves Check null.
        /// </summary>
        public ListViewHospedagens(string tipoCheck, List<Hospedagens> listsource)
            : base(listsource)
        {
            TipoCheck = tipoCheck;
            this.Check = listsource;
        }

    }
}
