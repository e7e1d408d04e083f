/*
 * Builds a menu of up to eleven entries whose partner entry depends on sponsor data and whose
 * final entry depends on the guest's role. GetItems reuses the saved sponsor list and downloads
 * from the hub only when that list is empty and a connection exists. It then removes entries for
 * RELAX-named events and for events with no saved cases, and finally appends a certificate or a
 * participant report.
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
    class MenuVirtualEd : BaseViewModel
    {
        public ObservableCollection<MasterPageItem> MenuItems { get; }
        
        public async Task<ObservableCollection<MasterPageItem>> GetItems(Eventos EventoAtual)
        {
            // EventColor is set first because every item below copies its value when it is
            // constructed.
            EventColor = EventoAtual.cortitulos;
            OnPropertyChanged("EventColor");

            // Reading the saved list first lets the menu be built offline.
            var PatrocinadoresList = serviceBackup.ReadLastBackup<PatrocinadoresAgrupados>(true);
            // Unlike the insight menu, the saved list is checked first, so the connection is
            // tested only when that list is empty. A downloaded list is saved for later calls,
            // while offline the empty list is kept.
            if (PatrocinadoresList.Count() <= 0)
            {
                if (await ConnectionsService.VerifyConnect())
                {
                    PatrocinadoresList = await HubService.GetPatrocinadoresAgrupadosAsync();
                    serviceBackup.WriteLastBackup(PatrocinadoresList);
                }
            }

            var sPatro = typeof(DetailPatrocinadorPage);
            var PatroTitulo = "Empresa parceira";

            // Any sponsor with more than one cotas entry switches Empresa parceira on
            // DetailPatrocinadorPage to Empresas parceiras on EmpresasParceirasPage. For example,
            // a single sponsor with three cotas is enough, and an empty list keeps the default.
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

            // Ten base entries in display order. Notícias, Cases de Sucesso and Prêmios & Votações
            // appear here but not in the insight menu.
            var ItensPagina = new ObservableCollection<MasterPageItem>()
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
                        Title = "Notícias",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(NoticiasPage),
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
                        Title = "Transparência & Dados",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(TransparenciaPage),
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
                        Title = "Cases de Sucesso",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(CasesSucessoPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Prêmios & Votações",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(PremiosVotacoesPage),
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

            // remover informações gerais do Carnaval Relax 
            if (EventoAtual.nomeevento.ToUpper().Contains("RELAX"))
            {
                // Names containing RELAX after upper-casing lose Informações Gerais, matched by
                // exact title.
                ItensPagina.Remove(ItensPagina.Where(x => x.Title == "Informações Gerais").FirstOrDefault());
            }

            // remover caso o evento não tenho cases cadastrados

            IEnumerable<DataMateria> listNovoCasesBackup = serviceBackup.ReadLastBackup<DataMateria>(true, "cases");
            // The case list is read from the backup under the key cases. Cases de Sucesso is
            // removed only when that list is non-null and empty; a null result makes the
            // comparison false, so the entry stays.
            if (listNovoCasesBackup?.Count()<=0)
            {
                ItensPagina.Remove(ItensPagina.Where(x => x.Title == "Cases de Sucesso").FirstOrDefault());
            }
  

            // Ordinary guests on events without RELAX in the name get Certificado. Everyone else,
            // including ordinary guests on RELAX events, gets the translated participant report,
            // unlike in the insight menu, where such guests get neither.
            if (EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Presidente && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ComiteOrganizadora
                    && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Palestrante
                    && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Comite && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Diretoria
                    && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ConselhoFiscal && !EventoAtual.nomeevento.ToUpper().Contains("RELAX"))
            {
                ItensPagina.Add(new MasterPageItem()
                {
                    Title = "Certificado",
                    IconSource = "icone_menu.png",
                    PageSelected = typeof(CertificadoPage),
                    EventColor = EventColor
                });

                ItensPagina.Remove(ItensPagina.Where(x => x.Title == "participantesrelatorio").FirstOrDefault());
            }
            else
            {
                // Appended last, after Participantes, and opens MailingPage.
                ItensPagina.Add(new MasterPageItem()
                {
                    Title = TranslateString.TranslateText("participantesrelatorio"),
                    IconSource = "icone_menu.png",
                    PageSelected = typeof(MailingPage),
                    EventColor = EventColor
                });
            }
            // The list is returned as built, with no event-type filtering.
            return ItensPagina;
        }
    }
}
