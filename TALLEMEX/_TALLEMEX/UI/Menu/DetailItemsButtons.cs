/*
 * Builds the ordered list of home-screen buttons for the current event. Each button carries a
 * label, colour, icon, target page type, grid row and column, and a command that pushes the
 * matching view model. GetButtonsDetail picks one builder from the event's tipoevento and
 * tipoconvidado and passes this instance as the view model. Each builder fills a fixed list, may
 * drop or rewire buttons by matching their label text, hands out grid slots in list order, then
 * sends every label through the shared TranslateString Text/traducao pair. The private Execute*
 * methods do the navigation and switch the given view model's IsEnabled off for the length of each
 * push. Buttons are known only by their label text, so every filter depends on the label strings
 * and on what their translations return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using _TALLEMEX.Models;
using _TALLEMEX.ViewModels;
using _TALLEMEX.View;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using System.IO.Compression;
using System.Net.Http;
using Plugin.Connectivity;
using static _TALLEMEX.View.ParticipantesPage;
using Plugin.Multilingual;

namespace _TALLEMEX.UI.Menu
{
    /// <summary>
    /// IsEnabled comes from BaseViewModel. Every button's canExecute reads this object's IsEnabled,
    /// while the Execute* methods set IsEnabled on the baseModel they receive. These are the same
    /// object when the list comes from GetButtonsDetail, because it passes this as baseModel.
    /// </summary>
    public class DetailItemsButtons : BaseViewModel
    {

        /// <summary>
        /// Builds the nine-button list that GetButtonsDetail uses for the six sponsor tipoconvidado
        /// codes when the event is not 3140, 3084, 3144 or 3147. For events 954 and 3088, or an
        /// event whose name contains RELAX, it drops the lodging and signup buttons and rewires
        /// matching buttons to the flat participants flow. It then hands out grid slots and
        /// translates the labels. For a plain event the nine buttons land at
        /// (0,0),(0,1),(1,0),(1,1),(2,0),(2,1),(3,0),(3,1),(4,0).
        /// </summary>
        public ObservableCollection<DetailButtons> GetItemsButtonsPatrocinador(BaseViewModel baseModel, Eventos EventoAtual)
        {
            // The order of this initializer is the on-screen order, because the layout loop below
            // gives out rows and columns purely by position in the list. Each typePage is obtained
            // by constructing the page and calling GetType, so building the list runs the
            // constructor of every listed page.
            var buttonsList = new ObservableCollection<DetailButtons>()
            {
                new DetailButtons(){
                    // The execute lambda captures baseModel and EventoAtual, so a tap navigates
                    // with the event passed in when the list was built, not with one looked up at
                    // tap time.
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteEnsalamentoCommand(baseModel, EventoAtual);

                    },
                    canExecute: () =>
                    {
                        // Xamarin.Forms Command calls this delegate whenever CanExecute is
                        // queried. A bound button asks again only when the command raises
                        // CanExecuteChanged.
                        return IsEnabled;
                    }),

                    LabelButton = "Ensalamento".ToUpper(),

                    CollorButton = Color.FromHex("#b4318b"),
                    ImageButton = "ensalamento.svg",
                    typePage = (new EnsalamentoPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        // The survey command takes only the view model, so the current event is
                        // not handed to SatisfacaoViewModel.
                        await ExecutePesquisasCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Pesquisa de") + Environment.NewLine + TranslateString.TranslateText("Satisfação")).ToUpper(),

                    CollorButton = Color.FromHex("#ed2152"),
                    ImageButton = "pesquisa.svg",
                    typePage = (new SatisfacaoPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteEmpresasParceirasCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Empresas") + Environment.NewLine + TranslateString.TranslateText("Parceiras")).ToUpper(),

                    CollorButton = Color.FromHex("#e21b1b"),
                    ImageButton = "parceiras.svg",
                    typePage = (new EmpresasParceirasPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        // In this list the participants button opens the grouped participants
                        // page. The RELAX block below can replace this command with the flat
                        // ParticipantesPage flow.
                        await ExecuteParticipantesAgrupadosCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = TranslateString.TranslateText("PARTICIPANTES"),

                    CollorButton = Color.FromHex("#45cc3e"),
                    ImageButton = "participantes.svg",
                    typePage = (new ParticipantesAgrupadosPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        // The label of this button begins with the upper-cased translation of
                        // Hospedagem. The RELAX filter below finds the button by exactly that
                        // text.
                        await ExecuteHospedagemCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Hospedagem") + Environment.NewLine + TranslateString.TranslateText("&TRANSFER")).ToUpper(),

                    CollorButton = Color.FromHex("#09c8fa"),
                    ImageButton = "hospedagem.svg",
                    typePage = (new HospedagemPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        // This label begins with the upper-cased translation of Inscrição de. The
                        // RELAX filter below looks for the untranslated word INSCRIÇÃO, so whether
                        // this button is dropped depends on the translation keeping that word.
                        await ExecuteAtividadeCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Inscrição de") + Environment.NewLine + TranslateString.TranslateText("Atividades")).ToUpper(),

                    CollorButton = Color.FromHex("#5856ff"),
                    ImageButton = "atividades.svg",
                    typePage = (new AtividadePage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteNoticiasCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Notícias do") + Environment.NewLine + TranslateString.TranslateText("evento")).ToUpper(),

                    CollorButton = Color.FromHex("#4cd77f"),
                    ImageButton = "noticias.svg",
                    typePage = (new NoticiasPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteCasesCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Cases de") + Environment.NewLine + TranslateString.TranslateText("Sucesso")).ToUpper(),

                    CollorButton = Color.FromHex("#007aff"),
                    ImageButton = "case.svg",
                    typePage = (new CasesSucessoPage()).GetType()
                },

                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        // This label is built from two translation keys and, unlike the other
                        // labels here, is not passed through ToUpper.
                        await ExecuteMailingCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("participantesrelatorio2")) + Environment.NewLine + (TranslateString.TranslateText("participantesrelatorio3")),

                    CollorButton = Color.FromHex("#661F7C"),
                    ImageButton = "relatorio.svg",
                    typePage = (new MailingPage()).GetType()
                },
            };

            //Caso o evento seja RELAX, não existe hospedagem e botão de participantes leva para o segundo botão de lista de convidados
            if (EventoAtual.tipoevento == 954 || EventoAtual.tipoevento == 3088 || EventoAtual.nomeevento.ToUpper().Contains("RELAX"))
            {
                // Buttons to keep are collected in a separate list rather than removed from
                // buttonsList inside the foreach, because changing an ObservableCollection while
                // enumerating it throws InvalidOperationException.
                var listaTemporaria = new ObservableCollection<DetailButtons>();
                foreach (var item in buttonsList)
                {
                    // A button is dropped when its label contains the upper-cased translation of
                    // Hospedagem or the literal INSCRIÇÃO. ToUpper is needed on the search text
                    // because the labels were upper-cased when they were built. The lodging
                    // button's label starts with the same upper-cased translation, so it matches
                    // this test and is left out.
                    if (!item.LabelButton.Contains(TranslateString.TranslateText("Hospedagem").ToUpper()) && !item.LabelButton.Contains("Inscrição".ToUpper()))
                    {
                        // Kept buttons that meet this condition get a new command and typePage
                        // that point at the flat participants flow instead of the grouped one. All
                        // other kept buttons go through unchanged.
                        if (item.LabelButton.Contains(TranslateString.TranslateText("PARTICIPANTES")) && (EventoAtual.tipoevento == 3088 || EventoAtual.nomeevento.ToUpper().Contains(TranslateString.TranslateText("RELAX"))))
                        {
                            // The replacement command keeps the same IsEnabled gate as the
                            // original. Only the navigation target changes, to
                            // ExecuteParticipantesCommand.
                            item.CommandButton = new Command(
                                execute: async () =>
                                {
                                    await ExecuteParticipantesCommand(baseModel, EventoAtual);

                                },
                                canExecute: () =>
                                {
                                    return IsEnabled;
                                });
                            // typePage is changed together with the command, so the page type
                            // recorded for the button follows the new navigation target.
                            item.typePage = (new ParticipantesPage()).GetType();
                        }
                        listaTemporaria.Add(item);
                    }
                }
                // Clearing and refilling keeps the same buttonsList instance rather than swapping
                // in listaTemporaria. The kept buttons stay in their original relative order, and
                // that order decides their grid slots below.
                buttonsList.Clear();
                foreach (var item in listaTemporaria)
                {
                    buttonsList.Add(item);
                }
            }

            // The counters always hold the slot for the next button, not the current one. They
            // start at row 0, column 0.
            int gridRowPatrocinador = 0;
            int gridColumnPatrocinador = 0;

            // Each button first takes the current slot, then the counters move on. In the default
            // two-column case the column alternates 0,1 and the row grows after column 1, so seven
            // buttons get (0,0),(0,1),(1,0),(1,1),(2,0),(2,1),(3,0).
            foreach (var item in buttonsList)
            {
                item.GridColumnButton = gridColumnPatrocinador;
                item.GridRowButton = gridRowPatrocinador;

                // For tipoevento 3140 the counters move on in the same two-column pattern as the
                // default branch.
                if (EventoAtual.tipoevento == 3140)
                {
                    if (gridColumnPatrocinador == 1)
                    {
                        gridColumnPatrocinador = 0;
                        gridRowPatrocinador += 1;
                    }
                    else
                    {
                        gridColumnPatrocinador += 1;
                    }

                    if (buttonsList.LastOrDefault() == item)
                        gridColumnPatrocinador = 0;
                }
                else if (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 ||
                         EventoAtual.tipoevento == 3147) //caso o evento for PRÉ MWC ou pós o botão ficara em uma linha apenas
                {
                    // The column is forced to 0 and the row grows on every button, so the grid
                    // becomes a single column: five buttons land at rows 0 to 4, all in column 0.
                    gridColumnPatrocinador = 0;
                    gridRowPatrocinador += 1;
                }
                else if (gridColumnPatrocinador == 1)
                {
                    // After a button in column 1, the next one starts a new row back in column 0.
                    gridColumnPatrocinador = 0;
                    gridRowPatrocinador += 1;
                }
                else
                {
                    // After a button in column 0, the next one goes to column 1 of the same row.
                    gridColumnPatrocinador += 1;
                }

            }
            // Every label goes through TranslateString once more. The code sets Text first and
            // reads traducao straight after as the result for that Text. The two statements must
            // stay together and in this order, or a label would be paired with another label's
            // result.
            foreach (var item in buttonsList)
            {

                TranslateString.Text = item.LabelButton;
                item.LabelButton = TranslateString.traducao;
            }


            // Returns the collection it built, with grid slots and labels already set. The caller
            // can bind it directly.
            return buttonsList;
        }

        /// <summary>
        /// Builds the list that GetButtonsDetail uses for guests who have neither a sponsor code
        /// nor 1014, at events other than 3140, 3084, 3144 and 3147. It applies the RELAX filter
        /// and drops the activity button for personal-data code 1732. It then removes further
        /// buttons for event 3088, gives out grid slots and translates the labels. The steps run in
        /// that order, and that order decides which slots the remaining buttons keep.
        /// </summary>
        public ObservableCollection<DetailButtons> GetItemsButtonsCIO(BaseViewModel baseModel, Eventos EventoAtual)
        {
            // Labels here mix translated and literal text. PARTICIPANTES and QR CODE never pass
            // through TranslateText, so the label filters below can match them by their literal
            // words.
            var buttonsList = new ObservableCollection<DetailButtons>()
            {
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecutePesquisasCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),
                    LabelButton = (TranslateString.TranslateText("Pesquisa de") + Environment.NewLine + TranslateString.TranslateText("Satisfação")).ToUpper(),

                    CollorButton = Color.FromHex("#ed2152"),
                    ImageButton = "pesquisa.svg",
                    typePage = (new SatisfacaoPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteHospedagemCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),
                    LabelButton = (TranslateString.TranslateText("Hospedagem") + Environment.NewLine + TranslateString.TranslateText("&TRANSFER")).ToUpper(),

                    CollorButton = Color.FromHex("#09c8fa"),
                    ImageButton = "hospedagem.svg",
                    typePage = (new HospedagemPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteEmpresasParceirasCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Empresas") + Environment.NewLine + TranslateString.TranslateText("Parceiras")).ToUpper(),

                    CollorButton = Color.FromHex("#e21b1b"),
                    ImageButton = "parceiras.svg",
                    typePage = (new EmpresasParceirasPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteParticipantesAgrupadosCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = "PARTICIPANTES",

                    CollorButton = Color.FromHex("#45cc3e"),
                    ImageButton = "participantes.svg",
                    typePage = (new ParticipantesAgrupadosPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        // This label is QR and CODE on two lines. The 3088 block below removes any
                        // button whose upper-cased label contains QR.
                        await ExecuteQRCODESCANCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = ("QR" + Environment.NewLine  + "CODE").ToUpper(),

                    CollorButton = Color.FromHex("#aa007a"),
                    ImageButton = "qr_code_icon.svg",
                    typePage = (new QrCodeScanPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteAtividadeCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Inscrição de") + Environment.NewLine + TranslateString.TranslateText("Atividades")).ToUpper(),

                    CollorButton = Color.FromHex("#5856ff"),
                    ImageButton = "atividades.svg",
                    typePage = (new AtividadePage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteCasesCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Cases de") + Environment.NewLine + TranslateString.TranslateText("Sucesso")).ToUpper(),

                    CollorButton = Color.FromHex("#007aff"),
                    ImageButton = "case.svg",
                    typePage = (new CasesSucessoPage()).GetType()
                },

                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteNoticiasCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Notícias do") + Environment.NewLine + TranslateString.TranslateText("evento")).ToUpper(),

                    CollorButton = Color.FromHex("#4cd77f"),
                    ImageButton = "noticias.svg",
                    typePage = (new NoticiasPage()).GetType()
                },
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        // The votes label puts a space before the line break, so the first line of
                        // the label ends with a space.
                        await ExecuteVotacoesCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = (TranslateString.TranslateText("Prêmios e") + " " + Environment.NewLine + TranslateString.TranslateText("Votações")).ToUpper(),

                    CollorButton = Color.FromHex("#d89827"),
                    ImageButton = "votacoes.svg",
                    typePage = (new PremiosVotacoesPage()).GetType()
                }
            };

            //Caso o evento seja RELAX, não existe hospedagem e botão de participantes leva para o segundo botão de lista de convidados
            if (EventoAtual.tipoevento == 954 || EventoAtual.tipoevento == 3088 || EventoAtual.nomeevento.ToUpper().Contains("RELAX"))
            {
                // As in the sponsor list, buttons to keep are gathered first because buttonsList
                // cannot be changed while it is being enumerated.
                var listaTemporaria = new ObservableCollection<DetailButtons>();
                foreach (var item in buttonsList)
                {
                    // In this list both removal words go through TranslateText before ToUpper, so
                    // which buttons are dropped follows the active translation of Hospedagem and
                    // Inscrição.
                    if (!item.LabelButton.Contains(TranslateString.TranslateText("Hospedagem").ToUpper()) && !item.LabelButton.Contains(TranslateString.TranslateText("Inscrição").ToUpper()))
                    {
                        // Kept buttons that meet this test get the flat ParticipantesPage command
                        // and typePage, as in the sponsor list. The participants label in this
                        // list is the literal PARTICIPANTES, so it can meet the first part of the
                        // test.
                        if (!item.LabelButton.Contains("Relatório") && item.LabelButton.Contains("PARTICIPANTES") && (EventoAtual.tipoevento == 3088 || EventoAtual.nomeevento.ToUpper().Contains("RELAX")))
                        {
                            item.CommandButton = new Command(
                            execute: async () =>
                            {
                                await ExecuteParticipantesCommand(baseModel, EventoAtual);

                            },
                            canExecute: () =>
                            {
                                return IsEnabled;
                            });
                            item.typePage = (new ParticipantesPage()).GetType();
                        }
                        listaTemporaria.Add(item);
                    }
                }
                // Refilling the same instance keeps the kept buttons in their original order
                // before slots are handed out.
                buttonsList.Clear();
                foreach (var item in listaTemporaria)
                {
                    buttonsList.Add(item);
                }
            }

            //Caso seja atividate (não contratada) de evento NORMAL, remove botão de atividade (NÃO CONTRATADA)
             if(serviceBackup.ReadLastBackup<DadosPessoais>()?.tipoconvidadocodigo == 1732)
             {
                // Reads the last saved DadosPessoais. When its tipoconvidadocodigo is 1732, the
                // first button whose label contains the upper-cased translation of Atividade is
                // removed. If no label matches, FirstOrDefault gives null and Remove returns false
                // without touching the list.
                var itemToRemove = buttonsList.FirstOrDefault(x => x.LabelButton.Contains(TranslateString.TranslateText("Atividade").ToUpper()));
                buttonsList.Remove(itemToRemove);
             }

            // This removal runs before slots are given out, so removed buttons take no slot.
            if(EventoAtual.tipoevento == 3088)
            {
                var listaTemporaria = new ObservableCollection<DetailButtons>();
                foreach (var item in buttonsList)
                {
                    // The test upper-cases the label, so it matches QR, INSCRIÇÃO, HOSPEDAGEM and
                    // CASE wherever they appear in the label text, in whatever language it is in
                    // at this point. Any label containing CASE as a substring is taken, not only
                    // the success-cases button.
                    if(item.LabelButton.ToUpper().Contains("QR")|| item.LabelButton.ToUpper().Contains("INSCRIÇÃO") ||
                        item.LabelButton.ToUpper().Contains("HOSPEDAGEM") || item.LabelButton.ToUpper().Contains("CASE"))
                    {
                        listaTemporaria.Add(item);
                    }
                }
                // Removal happens in a second loop over listaTemporaria, so buttonsList is never
                // changed while it is being enumerated.
                foreach (var item in listaTemporaria)
                {
                    buttonsList.Remove(item);
                }
            }

            // The counters run over the list as it stands after the RELAX, 1732 and 3088
            // removals, so removed buttons take no slot here.
            int gridRowCio = 0;
            int gridColumnCio = 0;

            // The slot rules are the same as in the sponsor list: one column for 3084, 3144 and
            // 3147, two columns otherwise.
            foreach (var item in buttonsList)
            {
                item.GridColumnButton = gridColumnCio;
                item.GridRowButton = gridRowCio;

                if (EventoAtual.tipoevento == 3140)
                {
                    if (gridColumnCio == 1)
                    {
                        gridColumnCio = 0;
                        gridRowCio += 1;
                    }
                    else
                    {
                        gridColumnCio += 1;
                    }

                    if (buttonsList.LastOrDefault()==item)
                        gridColumnCio = 0;
                }
                else if (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 ||
                         EventoAtual.tipoevento == 3147) //caso o evento for PRÉ MWC ou pós o botão ficara em uma linha apenas
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else if (gridColumnCio == 1)
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else
                {
                    gridColumnCio += 1;
                }

            }

            // Same TranslateString round trip as in the sponsor list: set Text, then read traducao
            // straight away.
            foreach (var item in buttonsList)
            {

                TranslateString.Text = item.LabelButton;
                item.LabelButton = TranslateString.traducao;
            }

            // Returns the filtered and positioned collection.
            return buttonsList;
        }

        /// <summary>
        /// Builds the two-button list, survey and activity signup, that GetButtonsDetail uses for
        /// tipoconvidado 1014. The labels are literal Portuguese upper-cased here and are only
        /// translated in the final TranslateString pass. Both for event 954 and for 3088 the signup
        /// button is dropped, leaving only the survey at (0,0).
        /// </summary>
        public ObservableCollection<DetailButtons> GetItemsButtonsAcompanhante(BaseViewModel baseModel, Eventos EventoAtual)
        {
            var buttonsList = new ObservableCollection<DetailButtons>()
            {
                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecutePesquisasCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),
                    LabelButton = ("Pesquisa de" + Environment.NewLine + "Satisfação").ToUpper(),

                    CollorButton = Color.FromHex("#ed2152"),
                    ImageButton = "pesquisa.svg",
                    typePage = (new SatisfacaoPage()).GetType()
                },

                new DetailButtons(){
                    CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteAtividadeCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                    LabelButton = ("Inscrição de" + Environment.NewLine + "Atividades").ToUpper(),

                    CollorButton = Color.FromHex("#5856ff"),
                    ImageButton = "atividades.svg",
                    typePage = (new AtividadePage()).GetType()
                },
            };

            // Only event 954 is tested here; the other lists also test 3088 and RELAX names. The
            // signup label upper-cases to INSCRIÇÃO DE and ATIVIDADES, so it contains INSCRIÇÃO
            // and is always dropped. This list has no lodging button to match.
            if (EventoAtual.tipoevento == 954)
            {
                // A separate list is needed for the same reason as in the other builders:
                // buttonsList cannot change while it is enumerated.
                var listaTemporaria = new ObservableCollection<DetailButtons>();
                foreach (var item in buttonsList)
                {
                    if (!item.LabelButton.Contains("Hospedagem".ToUpper()) && !item.LabelButton.Contains("Inscrição".ToUpper()))
                    {
                        listaTemporaria.Add(item);
                    }
                }
                buttonsList.Clear();
                foreach (var item in listaTemporaria)
                {
                    buttonsList.Add(item);
                }
            }

            // When this list comes from GetButtonsDetail the event is never 3140, 3084, 3144 or
            // 3147, so only the default two-column branch runs: survey at (0,0), signup at (0,1).
            int gridRowCio = 0;
            int gridColumnCio = 0;

            foreach (var item in buttonsList)
            {
                item.GridColumnButton = gridColumnCio;
                item.GridRowButton = gridRowCio;

                if (EventoAtual.tipoevento == 3140)
                {
                    if (gridColumnCio == 1)
                    {
                        gridColumnCio = 0;
                        gridRowCio += 1;
                    }
                    else
                    {
                        gridColumnCio += 1;
                    }

                    if (buttonsList.LastOrDefault() == item)
                        gridColumnCio = 0;
                }
                else if (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 ||
                         EventoAtual.tipoevento == 3147) //caso o evento for PRÉ MWC ou pós o botão ficara em uma linha apenas
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else if (gridColumnCio == 1)
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else
                {
                    gridColumnCio += 1;
                }

            }

            // For 3088 the signup label upper-cases to text containing INSCRIÇÃO, so it is removed
            // after slots were given out. The survey keeps (0,0).
            if (EventoAtual.tipoevento == 3088)
            {
                var listaTemporaria = new ObservableCollection<DetailButtons>();
                foreach (var item in buttonsList)
                {
                   
                    if (item.LabelButton.ToUpper().Contains("QR") || item.LabelButton.ToUpper().Contains("INSCRIÇÃO") ||
                        item.LabelButton.ToUpper().Contains("HOSPEDAGEM") || item.LabelButton.ToUpper().Contains("CASE"))
                    {
                        listaTemporaria.Add(item);
                    }
                }
                foreach (var item in listaTemporaria)
                {
                    buttonsList.Remove(item);
                }
            }

            // The labels here are still literal Portuguese, so this pass alone decides their
            // displayed language.
            foreach (var item in buttonsList)
            {

                TranslateString.Text = item.LabelButton;
                item.LabelButton = TranslateString.traducao;
            }

            // Returns at most two buttons, and only the survey for events 954 and 3088.
            return buttonsList;
        }
        /// <summary>
        /// Builds the five-button list that GetButtonsDetail uses for event 3140 when tipoconvidado
        /// is not one of the six sponsor codes. Nothing is filtered. With 3140 the counters follow
        /// the two-column pattern, so votes, participants, survey, news and partners land at
        /// (0,0),(0,1),(1,0),(1,1),(2,0).
        /// </summary>
        public ObservableCollection<DetailButtons> GetItemsButtonsEdInsightConvidado(BaseViewModel baseModel, Eventos EventoAtual)
        {
            // Buttons are added one at a time, so the Add order is the display order.
            var buttonsList = new ObservableCollection<DetailButtons>();
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteVotacoesCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                LabelButton = (TranslateString.TranslateText("Prêmios e") + " " + Environment.NewLine + TranslateString.TranslateText("Votações")).ToUpper(),

                CollorButton = Color.FromHex("#d89827"),
                ImageButton = "votacoes.svg",
                typePage = (new PremiosVotacoesPage()).GetType()
            });
            // In this list participants go straight to the flat ParticipantesPage flow, not the
            // grouped page.
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteParticipantesCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),


                LabelButton = (TranslateString.TranslateText("PARTICIPANTES")),

                CollorButton = Color.FromHex("#45cc3e"),
                ImageButton = "participantes.svg",
                typePage = (new ParticipantesPage()).GetType()
            });
            // Here the survey label is one translated phrase on a single line, not the two-line
            // form used in the other lists.
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecutePesquisasCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                LabelButton = (TranslateString.TranslateText("Pesquisa de Satisfação")).ToUpper(),

                CollorButton = Color.FromHex("#ed2152"),
                ImageButton = "pesquisa.svg",
                typePage = (new SatisfacaoPage()).GetType()
            });
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteNoticiasCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                LabelButton = (TranslateString.TranslateText("Notícias do") + Environment.NewLine + TranslateString.TranslateText("evento")).ToUpper(),

                CollorButton = Color.FromHex("#4cd77f"),
                ImageButton = "noticias.svg",
                typePage = (new NoticiasPage()).GetType()
            });
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteEmpresasParceirasCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                LabelButton = (TranslateString.TranslateText("Empresas") + Environment.NewLine + TranslateString.TranslateText("Parceiras")).ToUpper(),

                CollorButton = Color.FromHex("#e21b1b"),
                ImageButton = "parceiras.svg",
                typePage = (new EmpresasParceirasPage()).GetType()
            });

            // For event 3140 the counters alternate columns 0 and 1 and move down a row after
            // column 1.
            int gridRowCio = 0;
            int gridColumnCio = 0;

            foreach (var item in buttonsList)
            {
                item.GridColumnButton = gridColumnCio;
                item.GridRowButton = gridRowCio;

                if (EventoAtual.tipoevento == 3140)
                {
                    if (gridColumnCio == 1)
                    {
                        gridColumnCio = 0;
                        gridRowCio += 1;
                    }
                    else
                    {
                        gridColumnCio += 1;
                    }

                    if (buttonsList.LastOrDefault() == item)
                        gridColumnCio = 0;
                }
                else if (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 ||
                         EventoAtual.tipoevento == 3147) //caso o evento for PRÉ MWC ou pós o botão ficara em uma linha apenas
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else if (gridColumnCio == 1)
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else
                {
                    gridColumnCio += 1;
                }

            }

            // The labels were already translated piece by piece when built. This pass sends each
            // full label through TranslateString again.
            foreach (var item in buttonsList)
            {

                TranslateString.Text = item.LabelButton;
                item.LabelButton = TranslateString.traducao;
            }

            return buttonsList;
        }

        /// <summary>
        /// Builds the seven-button list for event 3140 with a sponsor tipoconvidado: seating,
        /// participants, votes, survey, news, partners and report. The slots run
        /// (0,0),(0,1),(1,0),(1,1),(2,0),(2,1),(3,0), so the report button sits alone in the last
        /// row. No button is filtered out.
        /// </summary>
        public ObservableCollection<DetailButtons> GetItemsButtonsEdInsightPatrocinador(BaseViewModel baseModel, Eventos EventoAtual)
        {
            var buttonsList = new ObservableCollection<DetailButtons>();
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        // The seating command passes the current event on to EnsalamentoViewModel.
                        await ExecuteEnsalamentoCommand(baseModel,EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),


                LabelButton = TranslateString.TranslateText("Ensalamento").ToUpper(),


                CollorButton = Color.FromHex("#b4318b"),
                ImageButton = "ensalamento.svg",
                typePage = (new EnsalamentoPage()).GetType()
            });
            // Participants open the flat ParticipantesPage flow with the current event.
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteParticipantesCommand(baseModel, EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                LabelButton = TranslateString.TranslateText("PARTICIPANTES"),

                CollorButton = Color.FromHex("#45cc3e"),
                ImageButton = "participantes.svg",
                typePage = (new ParticipantesPage()).GetType()
            });
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteVotacoesCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                LabelButton = (TranslateString.TranslateText("Prêmios e") + " " + Environment.NewLine + TranslateString.TranslateText("Votações")).ToUpper(),

                CollorButton = Color.FromHex("#d89827"),
                ImageButton = "votacoes.svg",
                typePage = (new PremiosVotacoesPage()).GetType()
            });

            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                   execute: async () =>
                   {
                       await ExecutePesquisasCommand(baseModel);
                   },
                   canExecute: () =>
                   {
                       return IsEnabled;
                   }),
                LabelButton = (TranslateString.TranslateText("Pesquisa de Satisfação")).ToUpper(),

                CollorButton = Color.FromHex("#ed2152"),
                ImageButton = "pesquisa.svg",
                typePage = (new SatisfacaoPage()).GetType()
            });
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                      execute: async () =>
                      {
                          await ExecuteNoticiasCommand(baseModel, EventoAtual);
                      },
                      canExecute: () =>
                      {
                          return IsEnabled;
                      }),

                LabelButton = (TranslateString.TranslateText("Notícias do") + Environment.NewLine + TranslateString.TranslateText("evento")).ToUpper(),
                CollorButton = Color.FromHex("#4cd77f"),
                ImageButton = "noticias.svg",
                typePage = (new NoticiasPage()).GetType()
            });
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecuteEmpresasParceirasCommand(baseModel, EventoAtual);
                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),

                LabelButton = (TranslateString.TranslateText("Empresas") + Environment.NewLine + TranslateString.TranslateText("Parceiras")).ToUpper(),

                CollorButton = Color.FromHex("#e21b1b"),
                ImageButton = "parceiras.svg",
                typePage = (new EmpresasParceirasPage()).GetType()
            });
            // The report label comes from two translation keys and is not upper-cased, unlike the
            // other labels in this list.
            buttonsList.Add(new DetailButtons()
            {
                CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecuteMailingCommand(baseModel,EventoAtual);
                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),

                LabelButton = (TranslateString.TranslateText("participantesrelatorio2")) + Environment.NewLine + (TranslateString.TranslateText("participantesrelatorio3")),

                CollorButton = Color.FromHex("#661F7C"),
                ImageButton = "relatorio.svg",
                typePage = (new MailingPage()).GetType()
            });

            // Same slot rules as the other builders. For 3140 the seven buttons fill rows 0 to 3.
            int gridRowCio = 0;
            int gridColumnCio = 0;

            foreach (var item in buttonsList)
            {
                item.GridColumnButton = gridColumnCio;
                item.GridRowButton = gridRowCio;

                if (EventoAtual.tipoevento == 3140)
                {
                    if (gridColumnCio == 1)
                    {
                        gridColumnCio = 0;
                        gridRowCio += 1;
                    }
                    else
                    {
                        gridColumnCio += 1;
                    }

                    if (buttonsList.LastOrDefault() == item)
                        gridColumnCio = 0;
                }
                else if (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 ||
                         EventoAtual.tipoevento == 3147) //caso o evento for PRÉ MWC ou pós o botão ficara em uma linha apenas
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else if (gridColumnCio == 1)
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else
                {
                    gridColumnCio += 1;
                }

            }

            // Same round trip as elsewhere: assign Text, then read traducao straight away.
            foreach (var item in buttonsList)
            {

                TranslateString.Text = item.LabelButton;
                item.LabelButton = TranslateString.traducao;
            }

            return buttonsList;
        }

        /// <summary>
        /// Builds the short list that GetButtonsDetail uses for events 3084, 3144 and 3147.
        /// Participants and survey are always present. The report button is added for a sponsor
        /// tipoconvidado; otherwise the QR button is added only at event 3144. These events put
        /// every button on its own row, so three buttons sit at (0,0),(1,0),(2,0).
        /// </summary>
        public ObservableCollection<DetailButtons> GetItemsButtonsInsight(BaseViewModel baseModel, Eventos EventoAtual)
        {
            var buttonsList = new ObservableCollection<DetailButtons>();
            // Both fixed buttons use literal labels, which are translated only in the final
            // TranslateString pass. Participants go straight to the flat ParticipantesPage flow.
            var btnConvidados = new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecuteParticipantesCommand(baseModel, EventoAtual);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),


                LabelButton = ("PARTICIPANTES"),

                CollorButton = Color.FromHex("#45cc3e"),
                ImageButton = "participantes.svg",
                typePage = (new ParticipantesPage()).GetType()
            };
            var btnPesquisa = new DetailButtons()
            {
                CommandButton = new Command(
                    execute: async () =>
                    {
                        await ExecutePesquisasCommand(baseModel);
                    },
                    canExecute: () =>
                    {
                        return IsEnabled;
                    }),

                LabelButton = ("Pesquisa de Satisfação").ToUpper(),

                CollorButton = Color.FromHex("#ed2152"),
                ImageButton = "pesquisa.svg",
                typePage = (new SatisfacaoPage()).GetType()
            };
            // Participants first and survey second is the order of rows 0 and 1.
            buttonsList.Add(btnConvidados);
            buttonsList.Add(btnPesquisa);
            // The sponsor test comes first, so a sponsor at a 3144 event gets the report button
            // and no QR button. For example, tipoconvidado 1510 with tipoevento 3144 yields
            // participants, survey and report.
            if (EventoAtual.tipoconvidado == 1010 || EventoAtual.tipoconvidado == 1137 || EventoAtual.tipoconvidado == 1510 || EventoAtual.tipoconvidado == 1511 || EventoAtual.tipoconvidado == 1593 || EventoAtual.tipoconvidado == 1594)
            {
                buttonsList.Add(new DetailButtons()
                {
                    CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecuteMailingCommand(baseModel,EventoAtual);
                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),

                    LabelButton = (TranslateString.TranslateText("participantesrelatorio2")) + Environment.NewLine + (TranslateString.TranslateText("participantesrelatorio3")),

                    CollorButton = Color.FromHex("#661F7C"),
                    ImageButton = "relatorio.svg",
                    typePage = (new MailingPage()).GetType()
                });
            }
            else if (EventoAtual.tipoevento == 3144)
            {
                // Reached only by non-sponsor guests at event 3144. At 3084 or 3147 they see just
                // the two fixed buttons.
                buttonsList.Add(new DetailButtons()
                {
                    CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecuteQRCODESCANCommand(baseModel, EventoAtual);

                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),
                    LabelButton = ("QR" + Environment.NewLine + "CODE").ToUpper(),

                    CollorButton = Color.FromHex("#aa007a"),
                    ImageButton = "qr_code_icon.svg",
                    typePage = (new QrCodeScanPage()).GetType()
                });
            }

            // For the events this list serves, the single-column branch applies, so the column
            // stays 0 and each button takes the next row.
            int gridRowCio = 0;
            int gridColumnCio = 0;

            foreach (var item in buttonsList)
            {
                item.GridColumnButton = gridColumnCio;
                item.GridRowButton = gridRowCio;

                if (EventoAtual.tipoevento == 3140)
                {
                    if (gridColumnCio == 1)
                    {
                        gridColumnCio = 0;
                        gridRowCio += 1;
                    }
                    else
                    {
                        gridColumnCio += 1;
                    }

                    if (buttonsList.LastOrDefault() == item)
                        gridColumnCio = 0;
                }
                else if (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 ||
                         EventoAtual.tipoevento == 3147) //caso o evento for PRÉ MWC ou pós o botão ficara em uma linha apenas
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else if (gridColumnCio == 1)
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else
                {
                    gridColumnCio += 1;
                }

            }

            // Labels, including the literal PARTICIPANTES and survey text, are translated here.
            foreach (var item in buttonsList)
            {

                TranslateString.Text = item.LabelButton;
                item.LabelButton = TranslateString.traducao;
            }

            return buttonsList;
        }

        /// <summary>
        /// Builds a ten-button list that starts with Network Point, which opens StandsViewModel
        /// with the current event. It applies the same RELAX filter and slot rules as the sponsor
        /// list. GetButtonsDetail never chooses this list, so a caller has to pick it directly. For
        /// a plain event the slots run from (0,0) to (4,1).
        /// </summary>
        public ObservableCollection<DetailButtons> GetItemsButtonsHistoryUser(BaseViewModel baseModel, Eventos EventoAtual)
        {
            var buttonsList = new ObservableCollection<DetailButtons>()
            {
                new DetailButtons(){
                    CommandButton = new Command(
                        execute: async () =>
                        {
                            // The Network Point command passes the event to StandsViewModel.
                            await ExecuteStandsCommand(baseModel,EventoAtual);

                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),
                    LabelButton = (TranslateString.TranslateText("Network")+ Environment.NewLine + TranslateString.TranslateText("Point")).ToUpper(),

                    CollorButton = Color.FromHex("#ff9500"),
                    ImageButton = "netwpoint.svg",
                    typePage = (new StandsPage()).GetType()
                },

                new DetailButtons(){
                    CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecuteNoticiasCommand(baseModel,EventoAtual);
                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),


                    LabelButton = (TranslateString.TranslateText("Notícias do") + Environment.NewLine + TranslateString.TranslateText("evento")).ToUpper(),

                    CollorButton = Color.FromHex("#4cd77f"),
                    ImageButton = "noticias.svg",
                    typePage = (new NoticiasPage()).GetType()
                },

                new DetailButtons(){
                    CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecuteEmpresasParceirasCommand(baseModel,EventoAtual);
                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),

                    LabelButton = (TranslateString.TranslateText("Empresas") + Environment.NewLine + TranslateString.TranslateText("Parceiras")).ToUpper(),

                    CollorButton = Color.FromHex("#e21b1b"),
                    ImageButton = "parceiras.svg",
                    typePage = (new EmpresasParceirasPage()).GetType()
                },

                new DetailButtons(){
                    CommandButton = new Command(
                       execute: async () =>
                       {
                           // Participants start on the grouped page; the RELAX block below may
                           // switch this button to the flat flow.
                           await ExecuteParticipantesAgrupadosCommand(baseModel,EventoAtual);
                       },
                       canExecute: () =>
                       {
                           return IsEnabled;
                       }),

                   LabelButton = TranslateString.TranslateText("PARTICIPANTES"),

                   CollorButton = Color.FromHex("#45cc3e"),
                   ImageButton = "participantes.svg",
                   typePage = (new ParticipantesAgrupadosPage()).GetType()
               },

                new DetailButtons(){
                    CommandButton = new Command(
                       execute: async () =>
                       {
                           await ExecuteCasesCommand(baseModel);
                       },
                       canExecute: () =>
                       {
                           return IsEnabled;
                       }),

                   LabelButton = (TranslateString.TranslateText("Cases de") + Environment.NewLine + TranslateString.TranslateText("Sucesso")).ToUpper(),

                   CollorButton = Color.FromHex("#007aff"),
                   ImageButton = "case.svg",
                   typePage = (new CasesSucessoPage()).GetType()
               },

                new DetailButtons(){
                    CommandButton = new Command(
                       execute: async () =>
                       {
                           await ExecuteAtividadeCommand(baseModel);
                       },
                       canExecute: () =>
                       {
                           return IsEnabled;
                       }),

                   LabelButton = (TranslateString.TranslateText("Inscrição de") + Environment.NewLine + TranslateString.TranslateText("Atividades")).ToUpper(),

                   CollorButton = Color.FromHex("#5856ff"),
                   ImageButton = "atividades.svg",
                   typePage = (new AtividadePage()).GetType()
               },

                new DetailButtons(){
                    CommandButton = new Command(
                       execute: async () =>
                       {
                           await ExecuteHospedagemCommand(baseModel);
                       },
                       canExecute: () =>
                       {
                           return IsEnabled;
                       }),

                   LabelButton = (TranslateString.TranslateText("Hospedagem") + Environment.NewLine + TranslateString.TranslateText("&TRANSFER")).ToUpper(),

                   CollorButton = Color.FromHex("#09c8fa"),
                   ImageButton = "hospedagem.svg",
                   typePage = (new HospedagemPage()).GetType()
               },

                new DetailButtons(){
                    CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecutePesquisasCommand(baseModel);
                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),
                    LabelButton = (TranslateString.TranslateText("Pesquisa de") + Environment.NewLine + TranslateString.TranslateText("Satisfação")).ToUpper(),

                    CollorButton = Color.FromHex("#ed2152"),
                    ImageButton = "pesquisa.svg",
                    typePage = (new SatisfacaoPage()).GetType()
                },

                new DetailButtons(){
                    CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecuteVotacoesCommand(baseModel);
                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),

                    LabelButton = (TranslateString.TranslateText("Prêmios e") + Environment.NewLine + TranslateString.TranslateText("Votações")).ToUpper(),

                    CollorButton = Color.FromHex("#d89827"),
                    ImageButton = "votacoes.svg",
                    typePage = (new PremiosVotacoesPage()).GetType()
                },

                new DetailButtons(){
                    CommandButton = new Command(
                        execute: async () =>
                        {
                            await ExecuteMailingCommand(baseModel,EventoAtual);
                        },
                        canExecute: () =>
                        {
                            return IsEnabled;
                        }),

                    LabelButton = (TranslateString.TranslateText("participantesrelatorio2")) + Environment.NewLine + (TranslateString.TranslateText("participantesrelatorio3")),

                    CollorButton = Color.FromHex("#661F7C"),
                    ImageButton = "relatorio.svg",
                    typePage = (new MailingPage()).GetType()
                },
            };

            //Caso o evento seja RELAX, não existe hospedagem e botão de participantes leva para o segundo botão de lista de convidados
            if (EventoAtual.tipoevento == 954 || EventoAtual.tipoevento == 3088 || EventoAtual.nomeevento.ToUpper().Contains("RELAX") )
            {
                // Kept buttons are gathered first, because buttonsList cannot change while it is
                // enumerated.
                var listaTemporaria = new ObservableCollection<DetailButtons>();
                foreach (var item in buttonsList)
                {
                    // Both removal words are translated and then upper-cased, matching how the
                    // lodging and signup labels were built.
                    if (!item.LabelButton.Contains(TranslateString.TranslateText("Hospedagem").ToUpper()) && !item.LabelButton.Contains(TranslateString.TranslateText("Inscrição").ToUpper()))
                    {
                        // The rewiring is nested: only a label that contains PARTICIPANTES and not
                        // RELATÓRIO is considered. The switch happens only for event 3088 or a
                        // RELAX name, so at event 954 the participants button keeps the grouped
                        // page.
                        if (!item.LabelButton.Contains("RELATÓRIO") && item.LabelButton.Contains("PARTICIPANTES"))
                        {
                            if (EventoAtual.tipoevento == 3088 || EventoAtual.nomeevento.ToUpper().Contains("RELAX"))
                            {
                                // The new command keeps the same IsEnabled gate; only the target
                                // changes to the flat participants flow.
                                item.CommandButton = new Command(
                                    execute: async () =>
                                    {
                                        await ExecuteParticipantesCommand(baseModel, EventoAtual);

                                    },
                                    canExecute: () =>
                                    {
                                        return IsEnabled;
                                    });
                                item.typePage = (new ParticipantesPage()).GetType();
                            }    
                        }
                        listaTemporaria.Add(item);
                    }
                }
                // Refilling the same collection keeps the kept buttons in their original order for
                // the slot loop.
                buttonsList.Clear();
                foreach (var item in listaTemporaria)
                {
                    buttonsList.Add(item);
                }
            }

            // Slots are given out after filtering, so removed buttons take no slot.
            int gridRowCio = 0;
            int gridColumnCio = 0;

            foreach (var item in buttonsList)
            {
                item.GridColumnButton = gridColumnCio;
                item.GridRowButton = gridRowCio;

                if (EventoAtual.tipoevento == 3140)
                {
                    if (gridColumnCio == 1)
                    {
                        gridColumnCio = 0;
                        gridRowCio += 1;
                    }
                    else
                    {
                        gridColumnCio += 1;
                    }

                    if (buttonsList.LastOrDefault() == item)
                        gridColumnCio = 0;
                }
                else if (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 ||
                         EventoAtual.tipoevento == 3147) //caso o evento for PRÉ MWC ou pós o botão ficara em uma linha apenas
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else if (gridColumnCio == 1)
                {
                    gridColumnCio = 0;
                    gridRowCio += 1;
                }
                else
                {
                    gridColumnCio += 1;
                }
            }

            // Every label goes through TranslateString: set Text, then read traducao straight
            // away.
            foreach (var item in buttonsList)
            {

                TranslateString.Text = item.LabelButton;
                item.LabelButton = TranslateString.traducao;
            }

            return buttonsList;
        }

        /// <summary>
        /// Chooses the builder. tipoevento decides first: 3140 splits by the six sponsor codes into
        /// EdInsightPatrocinador or EdInsightConvidado, and 3084, 3144 and 3147 go to Insight. Only
        /// other events look at tipoconvidado: a sponsor code gives Patrocinador, 1014 gives
        /// Acompanhante and anything else gives CIO. For example, tipoevento 3144 with
        /// tipoconvidado 1014 gets the Insight list, not the companion one. Every builder receives
        /// this instance as baseModel, so the commands switch this object's IsEnabled.
        /// </summary>
        public ObservableCollection<DetailButtons> GetButtonsDetail(BaseViewModel baseModel, Eventos EventoAtual)
        {
            // The empty collection is only a starting value; every branch below replaces it with a
            // builder's result.
            var buttonsList = new ObservableCollection<DetailButtons>();
            if (EventoAtual.tipoevento == 3140)
            {
                if (EventoAtual.tipoconvidado == 1010 || EventoAtual.tipoconvidado == 1137 || EventoAtual.tipoconvidado == 1510 || EventoAtual.tipoconvidado == 1511 || EventoAtual.tipoconvidado == 1593 || EventoAtual.tipoconvidado == 1594)
                    buttonsList = GetItemsButtonsEdInsightPatrocinador(this, EventoAtual);
                else
                    buttonsList = GetItemsButtonsEdInsightConvidado(this, EventoAtual);
            }
            else if (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 ||
                EventoAtual.tipoevento == 3147)
            {
                buttonsList = GetItemsButtonsInsight(this, EventoAtual);
            }
            else if (EventoAtual.tipoconvidado == 1010 || EventoAtual.tipoconvidado == 1137 || EventoAtual.tipoconvidado == 1510 || EventoAtual.tipoconvidado == 1511 || EventoAtual.tipoconvidado == 1593 || EventoAtual.tipoconvidado == 1594)
                buttonsList = GetItemsButtonsPatrocinador(this, EventoAtual);
            else if (EventoAtual.tipoconvidado == 1014)
                buttonsList = GetItemsButtonsAcompanhante(this, EventoAtual);
            else
                buttonsList = GetItemsButtonsCIO(this, EventoAtual);

            // Each builder has already sent its labels through TranslateString, so here every
            // label goes through it a second time before it is returned.
            foreach (var item in buttonsList)
            {

                TranslateString.Text = item.LabelButton;
                item.LabelButton = TranslateString.traducao;
            }

            // Returns the list chosen above, with slots set by the builder that made it.
            return buttonsList;
        }

        /// <summary>
        /// Every Execute* method follows the same pattern: switch baseModel.IsEnabled off, await
        /// the push, switch it back on. If PushAsync throws, the second assignment is skipped and
        /// IsEnabled stays false. This method pushes the grouped participants view model with the
        /// current event.
        /// </summary>
        async Task ExecuteParticipantesAgrupadosCommand(BaseViewModel baseModel, Eventos eventoAtual)
        {

            // Switching IsEnabled off before the push makes canExecute report false while
            // navigation is under way, whenever baseModel is this instance.
            baseModel.IsEnabled = false;

            await baseModel.PushAsync<ParticipantesAgrupadosViewModel>(eventoAtual);

            // Runs only after the awaited push has finished, so buttons become usable again once
            // navigation has completed.
            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the flat participants view model with the current event. The participants
        /// rewiring in the builders and the EdInsight and Insight lists use this method.
        /// </summary>
        async Task ExecuteParticipantesCommand(BaseViewModel baseModel, Eventos eventoAtual)
        {

            baseModel.IsEnabled = false;

            await baseModel.PushAsync<ParticipantesViewModel>(eventoAtual);

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the lodging view model without passing any event argument.
        /// </summary>
        async Task ExecuteHospedagemCommand(BaseViewModel baseModel)
        {
            baseModel.IsEnabled = false;

            await baseModel.PushAsync<HospedagemViewModel>();

            baseModel.IsEnabled = true;
        }
        /// <summary>
        /// Same toggle pattern, pushing the agenda view model with the argument 0.
        /// </summary>
        async Task ExecuteAgendaCommand(BaseViewModel baseModel)
        {
            baseModel.IsEnabled = false;

            await baseModel.PushAsync<AgendaViewModel>(0);

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the activity-signup view model without passing any event argument.
        /// </summary>
        async Task ExecuteAtividadeCommand(BaseViewModel baseModel)
        {

            baseModel.IsEnabled = false;

            await baseModel.PushAsync<AtividadeViewModel>();

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the news view model; PushAsync is called here without an argument.
        /// </summary>
        async Task ExecuteNoticiasCommand(BaseViewModel baseModel, Eventos EventoAtual)
        {

            baseModel.IsEnabled = false;

            await baseModel.PushAsync<NoticiasViewModel>();

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the QR scan view model with the current event. Both QR buttons in the CIO list
        /// and the one in the Insight list use this method.
        /// </summary>
        async Task ExecuteQRCODESCANCommand(BaseViewModel baseModel, Eventos EventoAtual)
        {

            baseModel.IsEnabled = false;

            await baseModel.PushAsync<QrCodeScanViewModel>(EventoAtual);

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the stands view model with the current event. Only the Network Point button of
        /// the HistoryUser list uses this method.
        /// </summary>
        async Task ExecuteStandsCommand(BaseViewModel baseModel, Eventos EventoAtual)
        {

            baseModel.IsEnabled = false;

            await baseModel.PushAsync<StandsViewModel>(EventoAtual);

            baseModel.IsEnabled = true;
        }
        /// <summary>
        /// Pushes the seating view model with the current event. It backs the first button of both
        /// sponsor lists.
        /// </summary>
        async Task ExecuteEnsalamentoCommand(BaseViewModel baseModel, Eventos EventoAtual)
        {
            baseModel.IsEnabled = false;

            await baseModel.PushAsync<EnsalamentoViewModel>(EventoAtual);

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the partner-companies view model with the current event. Almost every list uses
        /// this method.
        /// </summary>
        async Task ExecuteEmpresasParceirasCommand(BaseViewModel baseModel, Eventos EventoAtual)
        {

            baseModel.IsEnabled = false;

            await baseModel.PushAsync<EmpresasParceirasViewModel>(EventoAtual);

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the report view model; PushAsync is called here without an argument.
        /// </summary>
        async Task ExecuteMailingCommand(BaseViewModel baseModel, Eventos EventoAtual)
        {

            baseModel.IsEnabled = false;

            await baseModel.PushAsync<MailingViewModel>();

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the awards-and-votes view model without an argument, using the same IsEnabled
        /// toggle.
        /// </summary>
        async Task ExecuteVotacoesCommand(BaseViewModel baseModel)
        {
            baseModel.IsEnabled = false;

            await baseModel.PushAsync<PremiosVotacoesViewModel>();

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the success-cases view model without an argument.
        /// </summary>
        async Task ExecuteCasesCommand(BaseViewModel baseModel)
        {
            baseModel.IsEnabled = false;

            await baseModel.PushAsync<CasesSucessoViewModel>();

            baseModel.IsEnabled = true;
        }

        /// <summary>
        /// Pushes the survey view model without an argument. Every builder's survey button uses
        /// this method.
        /// </summary>
        async Task ExecutePesquisasCommand(BaseViewModel baseModel)
        {

            baseModel.IsEnabled = false;

            await baseModel.PushAsync<SatisfacaoViewModel>();

            baseModel.IsEnabled = true;
        }
    }
}
