/*
 * Builds a fixed five-entry menu of news, registration, sponsors and confirmed participants. Only
 * the Principal entry's target varies, chosen by comparing the event's end date with the current
 * time.
 */
using System;
using _TALLEMEX.ViewModels;
using _TALLEMEX.Models;
using _TALLEMEX.View;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;


namespace _TALLEMEX.UI.Menu
{
    class MenuNoEvent : BaseViewModel
    {
        public ObservableCollection<MasterPageItem> MenuItems { get; }

        public ObservableCollection<MasterPageItem> GetItems(Eventos EventoAtual)
        {
            EventColor = EventoAtual.cortitulos;
            OnPropertyChanged("EventColor");
            // Despite its name, this variable holds the page opened by Principal.
            Type QrCodePage; 
            // datatermino goes through Convert.ToDateTime and is compared with local time. An end
            // date still ahead, or equal to now, opens MainPage, and a past one opens
            // InformacoesPage. For example, an event ending tomorrow gives MainPage and one that
            // ended yesterday gives InformacoesPage.
            if (Convert.ToDateTime(EventoAtual.datatermino) >= DateTime.Now)
            {
                QrCodePage = typeof(MainPage); 
            }
            else
            {
                QrCodePage = typeof(InformacoesPage);
            }

            // Sponsors open EmpresasParceirasPage and participants open the confirmed list, with
            // no role or event-type filtering.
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
                        PageSelected = typeof(ParticipantesConfirmadosPage),
                        EventColor=EventColor
                    }
                        };
            // A new collection is returned on every call.
            return ItensPagina;
        }

    }
}
