/*
 * Builds an event menu whose partner entry depends on sponsor data. GetItems loads the last saved
 * sponsor list, refreshes it from the hub only when online and the saved list is empty, then
 * chooses between a single-partner page and the grouped partners page. A fixed seven-entry list
 * follows, adjusted for the guest's role, for event type 3144 and for events whose name contains
 * RELAX. The method is async only because of the connection check and the hub download.
 */
using System;
using System.Collections.Generic;
using _TALLEMEX.ViewModels;
using _TALLEMEX.Models;
using _TALLEMEX.View;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using _TALLEMEX.Services;

namespace _TALLEMEX.UI.Menu
{
    public class MenuInsightEvent : BaseViewModel
    {
        Type networkEnsalamentoType;
        string networkEnsalamentoTitle;
        public ObservableCollection<MasterPageItem> MenuItems { get; }

        /// <summary>
        /// Each call builds a fresh collection, and the EventColor set first is copied into every
        /// item.
        /// </summary>
        public async Task<ObservableCollection<MasterPageItem>> GetItems(Eventos EventoAtual)
        {
            EventColor = EventoAtual.cortitulos;
            OnPropertyChanged("EventColor");

            // Reading the saved list first lets the menu be built offline, where that list is the
            // only source.
            var PatrocinadoresList = serviceBackup.ReadLastBackup<PatrocinadoresAgrupados>(true);

            // A download happens only when online and the saved list is empty. A non-empty saved
            // list is used as is, even when online, and a downloaded result is written back so the
            // next call finds it.
            if (await ConnectionsService.VerifyConnect())
            {
                if (PatrocinadoresList.Count() <= 0)
                {
                    PatrocinadoresList = await HubService.GetPatrocinadoresAgrupadosAsync();
                    serviceBackup.WriteLastBackup(PatrocinadoresList);
                }
            }

            var sPatro = typeof(DetailPatrocinadorPage);
            var PatroTitulo = "Empresa parceira";

            // The partner entry defaults to DetailPatrocinadorPage titled Empresa parceira. If at
            // least one sponsor has more than one entry in cotas, it becomes Empresas parceiras on
            // EmpresasParceirasPage. For example, sponsors with 1 and 2 cotas switch the layout,
            // while three sponsors with 1 each keep the single-partner page.
            if (PatrocinadoresList.Count() > 0)
            {
                // BUSCA PATROCINADOR COM COTAS SUPLEMENTARES
                if (PatrocinadoresList?.Where(x => x.cotas.Count() > 1)?.Count() > 0)
                {
                    // COTAS SUPLEMENTARES ADICIONADAS, USAR LAYOUT NOVO
                    PatroTitulo = "Empresas parceiras";
                    sPatro = typeof(EmpresasParceirasPage);
                }
            }

            // Inicia lista de menu
            var menus = new ObservableCollection<MasterPageItem>()
                        {
                new MasterPageItem()
                    {
                        Title = "Principal",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(DetailPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Informações Gerais",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(InformacoesGeraisPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Agenda",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(AgendaPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Transparência & Dados",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(TransparenciaPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = PatroTitulo,
                        IconSource = "icone_menu.png",
                        PageSelected = sPatro,
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Pesquisa de satisfação",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(SatisfacaoPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Participantes",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(ParticipantesPage),
                        EventColor=EventColor
                    }
                        };

            //Se for presidente, comissão organizadora ou comissão cientifíca, mudar layout menu
            if (EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Presidente || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Palestrante
                        || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Comite || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.ComiteOrganizadora || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Diretoria
                        || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.ConselhoFiscal)
            {
                // The six listed roles get the translated participant report, appended after
                // Participantes.
                menus.Add(new MasterPageItem()
                {
                    Title = TranslateString.TranslateText("participantesrelatorio"),
                    IconSource = "icone_menu.png",
                    PageSelected = typeof(MailingPage),
                    EventColor = EventColor
                });
                menus.Remove(menus.Where(x => x.Title == "QRCODE").FirstOrDefault());
            }
            else if (EventoAtual.tipoevento == 3144)
            {
                // Ordinary guests on event type 3144 get a scanner inserted at index 3, between
                // Agenda and Transparência & Dados. Because of the else, the six listed roles get
                // no scanner on such an event.
                menus.Insert(3, new MasterPageItem()
                {
                    Title = "QRCODE",
                    IconSource = "icone_menu.png",
                    PageSelected = typeof(QrCodeScanPage),
                    EventColor = EventColor
                });
            }

            // remover informações gerais do Carnaval Relax 
            if (EventoAtual.nomeevento.ToUpper().Contains("RELAX"))
            {
                // Events whose upper-cased name contains RELAX lose Informações Gerais, matched by
                // its exact title.
                menus.Remove(menus.Where(x => x.Title == "Informações Gerais").FirstOrDefault());
            }

            // Certificado is added only for ordinary guests on events without RELAX in the name.
            // The listed roles already got the report above, and ordinary guests on a RELAX event
            // get neither entry.
            if (EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Presidente && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ComiteOrganizadora && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Palestrante
               && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Comite && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Diretoria && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ConselhoFiscal && !EventoAtual.nomeevento.ToUpper().Contains("RELAX"))
            {
                menus.Add(new MasterPageItem()
                {
                    Title = "Certificado",
                    IconSource = "icone_menu.png",
                    PageSelected = typeof(CertificadoPage),
                    EventColor = EventColor
                });
            }

            return menus;
        }
    }
}
