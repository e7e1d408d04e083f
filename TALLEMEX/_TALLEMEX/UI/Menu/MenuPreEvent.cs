/*
 * Builds a fixed six-entry menu: Principal opens InformacoesPage, followed by general information,
 * news, registration, confirmed sponsors and confirmed participants. Nothing depends on role or
 * event type; only EventColor is taken from the event and copied into each item.
 */
using _TALLEMEX.ViewModels;
using _TALLEMEX.Models;
using _TALLEMEX.View;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;


namespace _TALLEMEX.UI.Menu
{
    public class MenuPreEvent : BaseViewModel
    {
        public ObservableCollection<MasterPageItem> MenuItems { get; }

        public ObservableCollection<MasterPageItem> GetItems(Eventos EventoAtual)
        {
            // EventColor must be set before the list is built, because each item copies its value
            // at construction.
            EventColor = EventoAtual.cortitulos;
            OnPropertyChanged("EventColor");
            // Principal here always opens InformacoesPage, whatever the variable name suggests.
            var QrCodePage = typeof(InformacoesPage); 

            // The entry titled Participantes confirmados opens ParticipantesAgrupadosPage, the
            // grouped list. Informações Gerais opens AtividadesTecnicasPage, as in the full event
            // menu.
            var ItensPagina = new ObservableCollection<MasterPageItem>()
                        {
                new MasterPageItem()
                    {
                        Title = "Principal",
                        IconSource = "icone_menu.png",
                        PageSelected = QrCodePage,
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Informações Gerais",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(AtividadesTecnicasPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Notícias",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(NoticiasPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Sua inscrição",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(InscricaoPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Patrocinadores confirmados",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(EmpresasParceirasPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Participantes confirmados",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(ParticipantesAgrupadosPage),
                        EventColor=EventColor
                    }
                        };
            // Each call returns a new collection.
            return ItensPagina;
        }

    }
}
