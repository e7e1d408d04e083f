/*
 * Builds the side menu for a running event in two variants. GetItems returns the guest-facing
 * list: guest type 1014 gets a short four-entry menu, and every other type gets a full list whose
 * scanner slot, participant page and final entry depend on the guest's role and the event.
 * GetAllItems starts from a larger catalogue of pages, applies the same role swap, then trims by
 * event type. Both methods first copy the event colour into the inherited EventColor and stamp it
 * on every item. Both finish by copying into a new collection while filtering out entries for
 * event type 954.
 */
using System;
using System.Collections.Generic;
using _TALLEMEX.Services;
using _TALLEMEX.ViewModels;
using _TALLEMEX.Models;
using _TALLEMEX.View;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Linq;

namespace _TALLEMEX.UI.Menu
{
    public class MenuEvent : BaseViewModel
    {
        /// <summary>
        /// Returns a new collection on each call and caches nothing, so callers must call again
        /// after EventoAtual changes. The order of entries in the lists below is the order shown in
        /// the menu, and the role-specific entry is appended at the end.
        /// </summary>
        public ObservableCollection<MasterPageItem> GetItems(Eventos EventoAtual)
        {
            // EventColor is set before any item is built because each item copies the current
            // value into its own EventColor at construction. Setting it later would leave the
            // items with the previous value.
            EventColor = EventoAtual.cortitulos;
            OnPropertyChanged("EventColor");
            // Principal opens DetailPage in every branch of both methods.
            var Detail = typeof(DetailPage);
            ObservableCollection<MasterPageItem> ItensPagina;

            // Guest type 1014 takes the else branch and gets only Principal, Agenda, Inscrição de
            // Atividades and Pesquisa de satisfação. No role check, certificate or report entry
            // applies to it.
            if (EventoAtual.tipoconvidado != 1014)
            {
                // QTitle and QrCodePage start as the scanner entry. The role test below overwrites
                // both together, so the title and the page always change as a pair.
                var QrCodePage = typeof(QrCodeScanPage);
                var QTitle = "QRCODE";

                // For the six roles Presidente, Palestrante, Comite, ComiteOrganizadora, Diretoria
                // and ConselhoFiscal, the same slot opens EnsalamentoPage instead. It keeps its
                // position between Inscrição de Atividades and Hospedagem.
                if (EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Presidente || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Palestrante || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Comite || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.ComiteOrganizadora || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Diretoria || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.ConselhoFiscal)
                {
                    QTitle = "Ensalamento 4Interactings";
                    QrCodePage = typeof(EnsalamentoPage);
                }

                Type ParticipantesPage;
                // Event type 3088, or an event name containing RELAX after upper-casing, lists
                // participants flat; any other event shows them grouped. For example, a name like
                // "Relax Weekend" upper-cases to contain RELAX and gets ParticipantesPage.
                // nomeevento must not be null here, since ToUpper is called on it.
                if (EventoAtual.tipoevento == 3088 || EventoAtual.nomeevento.ToUpper().Contains("RELAX"))
                {
                    // Inside typeof the name still resolves to the page type, not to the local
                    // variable that shares it.
                    ParticipantesPage = typeof(ParticipantesPage);
                }
                else
                {
                    ParticipantesPage = typeof(ParticipantesAgrupadosPage);
                }

                // Thirteen base entries in fixed order. The role-dependent entry is appended after
                // Participantes, so it always ends the list.
                ItensPagina = new ObservableCollection<MasterPageItem>()
                        {
                new MasterPageItem()
                    {
                        Title = "Principal",
                        IconSource = "icone_menu.png",
                        PageSelected = Detail,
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
                        Title = "Inscrição de Atividades",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(AtividadePage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = QTitle,
                        IconSource = "icone_menu.png",
                        PageSelected = QrCodePage,
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Hospedagem & transfer",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(HospedagemPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Empresas parceiras",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(EmpresasParceirasPage),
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
                        PageSelected = ParticipantesPage,
                        EventColor=EventColor
                    }
                        };

                // This is the exact negation of the role test above, so each guest gets one of two
                // endings: ordinary guests get a Certificado entry and the six listed roles get a
                // participant report. Both tests must name the same six roles; otherwise a role
                // could end up with the scanner and the report together.
                if (EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Presidente && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ComiteOrganizadora && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Palestrante
                   && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Comite && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Diretoria && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ConselhoFiscal)
                {
                    ItensPagina.Add(new MasterPageItem()
                    {
                        Title = "Certificado",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(CertificadoPage),
                        EventColor = EventColor
                    });
                }
                else
                {
                    // The title comes from TranslateString with the key participantesrelatorio, so
                    // the shown text depends on the translation while the target stays
                    // MailingPage.
                    ItensPagina.Add(new MasterPageItem()
                    {
                        Title = TranslateString.TranslateText("participantesrelatorio"),
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(MailingPage),
                        EventColor = EventColor
                    });

                    ItensPagina.Remove(ItensPagina.Where(x => x.Title.Contains("QRCODE")).FirstOrDefault());
                    // These roles also lose Transparência & Dados, matched by title substring, and
                    // Prêmios & Votações, matched by page type. Each Remove takes the first match.
                    // When FirstOrDefault finds nothing it returns null, and Remove of null just
                    // returns false, leaving the list unchanged.
                    ItensPagina.Remove(ItensPagina.Where(x => x.Title.Contains("Transparência & Dados")).FirstOrDefault());
                    ItensPagina.Remove(ItensPagina.Where(x => x.PageSelected == typeof(PremiosVotacoesPage)).FirstOrDefault());

                }
            }
            else
            {
                // Short menu for guest type 1014. It keeps AtividadePage, so the type-954 filter
                // below can still shorten it to three entries.
                ItensPagina = new ObservableCollection<MasterPageItem>()
                {
                    new MasterPageItem()
                    {
                        Title = "Principal",
                        IconSource = "icone_menu.png",
                        PageSelected = Detail,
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
                        Title = "Inscrição de Atividades",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(AtividadePage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Pesquisa de satisfação",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(SatisfacaoPage),
                        EventColor=EventColor
                    }
                };
            }

            // Filtering copies items into a new collection rather than removing them in place, so
            // the source list is never modified while it is being enumerated.
            var menu = new ObservableCollection<MasterPageItem>();
            foreach (var ii in ItensPagina)
            {
                // Event type 954 drops the Hospedagem and Atividade entries, matched by
                // PageSelected. For example, an ordinary guest on a type-954 event goes from 14
                // built entries to 12. Every other event type keeps all entries in their original
                // order.
                if (EventoAtual.tipoevento == 954)
                {
                    if (ii.PageSelected != typeof(HospedagemPage) && ii.PageSelected != typeof(AtividadePage))
                    {
                        menu.Add(ii);
                    }
                }
                else
                {
                    menu.Add(ii);
                }
            }
            // Callers get the filtered copy, never ItensPagina itself. For guest type 1014 on a
            // type-954 event, that copy holds Principal, Agenda and Pesquisa de satisfação.
            return menu;
        }

        /// <summary>
        /// Broader variant built from a larger catalogue that also includes Trocar Eventos,
        /// Configurações, Inscrições and chat entries. It applies the same role swap and ending as
        /// GetItems, then filters by event type 954 and, separately, by type 3088.
        /// </summary>
        public ObservableCollection<MasterPageItem> GetAllItems(Eventos EventoAtual)
        {
            EventColor = EventoAtual.cortitulos;
            OnPropertyChanged("EventColor");
            var Detail = typeof(DetailPage);
            var QrCodePage = typeof(QrCodeScanPage);
            var QTitle = "QRCODE";

            // Same swap as in GetItems: for the six listed roles, the fifth entry becomes
            // Ensalamento 4Interactings on EnsalamentoPage.
            if (EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Presidente || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Palestrante || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Comite || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.ComiteOrganizadora || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.Diretoria || EventoAtual.tipoconvidado == (int)Enums.TipoConvidadoEnum.ConselhoFiscal)
            {
                QTitle = "Ensalamento 4Interactings";
                QrCodePage = typeof(EnsalamentoPage);
            }

            // Unlike in GetItems, Participantes here always opens the flat ParticipantesPage, and
            // the grouped and confirmed lists get entries of their own. The catalogue also ends
            // with fixed Ensalamento and QRCODE entries regardless of role.
            var ItensPagina = new ObservableCollection<MasterPageItem>()
                        {
                new MasterPageItem()
                    {
                        Title = "Principal",
                        IconSource = "icone_menu.png",
                        PageSelected = Detail,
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
                        Title = "Atividades",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(AtividadePage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = QTitle,
                        IconSource = "icone_menu.png",
                        PageSelected = QrCodePage,
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Hospedagem & transfer",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(HospedagemPage),
                        EventColor=EventColor
                    },
                    new MasterPageItem()
                    {
                        Title = "Empresas parceiras",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(EmpresasParceirasPage),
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
                    },
                     new MasterPageItem()
                    {
                        Title = "Participantes Confirmados",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(ParticipantesConfirmadosPage),
                        EventColor=EventColor
                    },
                     new MasterPageItem()
                    {
                        Title = "Participantes Agrupados",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(ParticipantesAgrupadosPage),
                        EventColor=EventColor
                    },
                     new MasterPageItem()
                    {
                        Title = "Inscrições",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(InscricaoPage),
                        EventColor=EventColor
                    },
                     new MasterPageItem()
                    {
                        Title = "Trocar Eventos",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(TrocarEventosPage),
                        EventColor=EventColor
                    },
                     new MasterPageItem()
                    {
                        Title = "Configurações",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(ConfiguracoesPage),
                        EventColor=EventColor
                    },
                      new MasterPageItem()
                    {
                        Title = "Customizar Cartão",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(CustomizedCardPage),
                        EventColor=EventColor
                    },
                     new MasterPageItem()
                    {
                        Title = "Fraterno",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(FraternoPage),
                        EventColor=EventColor
                    },
                      new MasterPageItem()
                    {
                        Title = "Ensalamento 4Interactings",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(EnsalamentoPage),
                        EventColor=EventColor
                    },
                      new MasterPageItem()
                    {
                        Title = "Contatos Chat",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(MensagemContatoPage),
                        EventColor=EventColor
                    },
                      new MasterPageItem()
                    {
                        Title = "Mensagem",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(MensagemPage),
                        EventColor=EventColor
                    },
                      new MasterPageItem()
                    {
                        Title = "QRCODE",
                        IconSource = "icone_menu.png",
                        PageSelected = typeof(QrCodeScanPage),
                        EventColor=EventColor
                    },
                        };



            // Same role split as in GetItems: ordinary guests get Certificado and the six listed
            // roles get the translated participant report. Here nothing else is removed for those
            // roles.
            if (EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Presidente && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ComiteOrganizadora && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Palestrante
               && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Comite && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Diretoria && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ConselhoFiscal)
            {
                ItensPagina.Add(new MasterPageItem()
                {
                    Title = "Certificado",
                    IconSource = "icone_menu.png",
                    PageSelected = typeof(CertificadoPage),
                    EventColor = EventColor,
                });
            }
            else
            {
                ItensPagina.Add(new MasterPageItem()
                {
                    Title = TranslateString.TranslateText("participantesrelatorio"),
                    IconSource = "icone_menu.png",
                    PageSelected = typeof(MailingPage),
                    EventColor = EventColor,
                });
            }

            // Copy-and-filter as in GetItems: type 954 skips the Hospedagem and Atividade pages,
            // and every other item is copied over in order.
            var menu = new ObservableCollection<MasterPageItem>();
            foreach (var ii in ItensPagina)
            {
                if (EventoAtual.tipoevento == 954)
                {
                    if (ii.PageSelected != typeof(HospedagemPage) && ii.PageSelected != typeof(AtividadePage))
                    {
                        menu.Add(ii);
                    }
                }
                else
                {
                    menu.Add(ii);
                }

                if (EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Presidente && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Palestrante && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Comite && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ComiteOrganizadora && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.Diretoria && EventoAtual.tipoconvidado != (int)Enums.TipoConvidadoEnum.ConselhoFiscal)
                {
                    if (ii.PageSelected == typeof(QrCodeScanPage))
                    {
                        menu.Remove(ii);
                    }
                }
            }

            // Event type 3088 removes every entry whose upper-cased title contains QR, INSCRIÇÃO,
            // HOSPEDAGEM or CASE. For example, Hospedagem & transfer becomes HOSPEDAGEM & TRANSFER
            // and is dropped, as is Cases de Sucesso, while Agenda stays. The match is by
            // substring, so renaming a title changes what gets filtered.
            if (EventoAtual.tipoevento == 3088)
            {
                // Matches are gathered first and removed in a second loop, because removing from
                // menu while the foreach is enumerating it would throw InvalidOperationException.
                var menuNew = new ObservableCollection<MasterPageItem>();
                foreach (var ii in menu)
                {
                    if (ii.Title.ToUpper().Contains("QR") || ii.Title.ToUpper().Contains("INSCRIÇÃO") || ii.Title.ToUpper().Contains("HOSPEDAGEM") || ii.Title.ToUpper().Contains("CASE"))
                    {
                        menuNew.Add(ii);
                    }
                }
                foreach (var i in menuNew)
                {
                    // Remove finds each gathered item by reference, so each one is dropped from
                    // menu exactly once.
                    menu.Remove(i);
                }
            }

            return menu;
        }
    }
}
