/*
 * Supplies a menu with no entries, while still publishing the event's colour through EventColor.
 */
using _TALLEMEX.ViewModels;
using _TALLEMEX.Models;
using _TALLEMEX.View;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;


namespace _TALLEMEX.UI.Menu
{
    public class MenuEventEmpty : BaseViewModel
    {
        public ObservableCollection<MasterPageItem> GetItems(Eventos EventoAtual)
        {
            EventColor = EventoAtual.cortitulos;
            OnPropertyChanged("EventColor");
            
            // The collection is always empty, and each call returns a fresh one.
            var ItensPagina = new ObservableCollection<MasterPageItem>()
                        {
                        };

            return ItensPagina;
        }
    }
}
