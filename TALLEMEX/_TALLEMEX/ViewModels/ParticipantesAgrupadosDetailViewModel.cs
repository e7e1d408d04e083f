/*
 * View model for one grouped entry, a company and its participants, that lets the current user
 * exchange business cards with a single participant or with every participant not yet sent a card.
 * Both exchange paths use LoadingValues to ignore repeated taps while a call runs, and they only
 * proceed when EventoAtual.IsValidDataCheckin holds. They read the user's DadosPessoais from the
 * last backup, post the exchange through HubService and read the returned code-to-text entries.
 * Text starting with "TROCA" marks a card as sent, and text that also contains "EFETUADA" marks it
 * as exchanged. Push notifications then go to the affected users, and a message containing "?"
 * offers to open ConfigVisitCardViewModel.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Util;
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class ParticipantesAgrupadosDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Obtained once in the constructor and used only to reload contacts after exchanges, so
        /// that newly exchanged contacts appear.
        /// </summary>
        private MessageService MessageService;
        public string trocarcartaoText;
        public string trocarTodosText;

        public ParticipantesAgrupados Empresa { get; set; }

        /// <summary>
        /// Refreshed from the backup at the start of each exchange; both notification methods do
        /// nothing while it is null.
        /// </summary>
        public DadosPessoais UserDetails { get; private set; }

        /// <summary>
        /// Computed from the participants, so bindings do not see changes on their own; the
        /// exchange methods raise OnPropertyChanged("TrocarTodos") after updating CartaoEnviado.
        /// With no participants it is false.
        /// </summary>
        public bool TrocarTodos
        {
            get
            {
                return Empresa.Participantes.Any(p => p.CartaoEnviado == false);
            }
        }

        public ParticipantesAgrupadosDetailViewModel(ParticipantesAgrupados empresa, Eventos eventoAtual)
        {
            MessageService = MessageService.GetInstance();

            Empresa = empresa;
            EventoAtual = eventoAtual;

            // Assigned through the properties rather than the fields so the translated texts raise
            // change notifications.
            TrocarTodosText = TranslateString.TranslateText("TROCAR COM TODOS");
            TrocarcartaoText = TranslateString.TranslateText("TROCAR CARTÃO DE VISITAS");
        }

        public ICommand FecharCommand
        {
            get
            {
                // A new Command instance is built on each get.
                return new Command(async () => await Fechar());
            }
        }

        public ICommand TrocarCartoesCommand
        {
            get
            {
                return new Command(async () => await TrocarCartoes());
            }
        }

        public ICommand TrocarCartaoCommand
        {
            get
            {
                // The tapped participant arrives as the command parameter.
                return new Command<Participantes>(async participante => await TrocarCartao(participante));
            }
        }

        public string TrocarcartaoText
        {
            get { return trocarcartaoText; }
            set { SetProperty(ref trocarcartaoText, value, "TrocarcartaoText"); }
        }

        public string TrocarTodosText
        {
            get { return trocarTodosText; }
            set { SetProperty(ref trocarTodosText, value, "TrocarTodosText"); }
        }

        /// <summary>
        /// When the cached event does not yet show a valid check-in, it is fetched again, so a
        /// check-in made after the page opened can enable the exchange buttons.
        /// </summary>
        public override async Task LoadAsync()
        {
            if (!EventoAtual.IsValidDataCheckin)
            {
                EventoAtual = await HubService.GetEventoAsync();
            }
        }

        private async Task Fechar()
        {
            await Navigation.PopAsync();
        }

        private async Task TrocarCartoes()
        {
            if (!LoadingValues)
            {
                LoadingValues = true;

                if (EventoAtual.IsValidDataCheckin)
                {
                    UserDetails = serviceBackup.ReadLastBackup<DadosPessoais>();

                    // Both code lists use the same filter over the same sequence, so the n-th
                    // guest code lines up with the n-th user code. Two pending participants with
                    // guest codes 10 and 11 and user codes 5 and 7 give "10,11" and "5,7".
                    var codigosconvidado = Empresa.Participantes.Where(p => p.CartaoEnviado == false).Select(p => p.CodigoConvidado);

                    var codigosusuario = Empresa.Participantes.Where(p => p.CartaoEnviado == false).Select(p => p.CodigoUsuario);

                    var logResult = await HubService.PostTrocaCartaoAsync(string.Join(",", codigosconvidado), string.Join(",", codigosusuario));

                    var messageList = new List<string>();
                    var codigousuariotrocaspendentes = new List<int>();
                    var codigousuariotrocasefetuadas = new List<int>();

                    // If the first entry is keyed by the current user's own code, the reply is
                    // taken to concern the user, for example a card that still needs configuring.
                    // Only that text is shown, and no participant is updated or notified.
                    var successMessage = logResult.FirstOrDefault();
                    if (successMessage.Key == EventoAtual.codigousuario)
                    {
                        messageList.Add(successMessage.Value);
                    }
                    else
                    {
                        foreach (var entry in logResult)
                        {
                            // Each entry key is a participant's CodigoUsuario, which is used to
                            // find the participant the reply belongs to.
                            var executivo = Empresa.Participantes.FirstOrDefault(p => p.CodigoUsuario == entry.Key);
                            messageList.Add($"{executivo.ApelidoPessoa}:\n{entry.Value}");

                            // Every "TROCA" reply counts as an invitation sent and gets a pending
                            // notification. Only replies that also contain "EFETUADA" count as
                            // completed exchanges and get the second notification.
                            if (entry.Value.StartsWith("TROCA", StringComparison.CurrentCulture))
                            {
                                executivo.CartaoEnviado = true;
                                codigousuariotrocaspendentes.Add(entry.Key);

                                if (entry.Value.Contains("EFETUADA"))
                                {
                                    executivo.CartaoTrocado = true;
                                    codigousuariotrocasefetuadas.Add(entry.Key);
                                }
                            }
                        }

                        await MessageService.LoadContatosAsync();

                        OnPropertyChanged("TrocarTodos");

                        // An empty code list joins to "", which the notification methods skip.
                        await SendNotificacaoTrocasPendentes(string.Join(",", codigousuariotrocaspendentes));

                        await SendNotificacaoTrocasEfetuadas(string.Join(",", codigousuariotrocasefetuadas));
                    }

                    // Messages are sorted as plain strings; per-participant ones start with the
                    // nickname, so they end up in nickname order, separated by a blank line.
                    var message = string.Join("\n\n", messageList.OrderBy(p => p));

                    // A "?" in the text marks a question, and confirming it opens the card
                    // configuration page with the user's details.
                    if (message.Contains("?"))
                    {
                        if (await DisplayAlertApp("Aviso", message, "Ok", "Cancelar"))
                        {
                            await PushAsync<ConfigVisitCardViewModel>(UserDetails);
                        }
                    }
                    else
                    {
                        await DisplayAlertApp("Aviso", message, "Ok");
                    }
                }
                else
                {
                    await DisplayAlertApp("Aviso", "A troca de cartões só está disponível para participantes que já realizaram checkin no evento.", "Ok");
                }

                LoadingValues = false;
            }
        }

        /// <summary>
        /// Single-participant variant that uses only the first returned entry. The pending
        /// notification is sent for any "TROCA" reply. Contacts are reloaded and the completed
        /// notification is sent only when the reply also contains "EFETUADA".
        /// </summary>
        private async Task TrocarCartao(Participantes participante)
        {
            if (!LoadingValues)
            {
                LoadingValues = true;

                if (EventoAtual.IsValidDataCheckin)
                {
                    UserDetails = serviceBackup.ReadLastBackup<DadosPessoais>();

                    var logResult = await HubService.PostTrocaCartaoAsync(participante.CodigoConvidado.ToString(), participante.CodigoUsuario.ToString());
                    var executivo = Empresa.Participantes.FirstOrDefault(p => p.CodigoUsuario == participante.CodigoUsuario);
                    var message = logResult.FirstOrDefault().Value;

                    if (message.StartsWith("TROCA", StringComparison.CurrentCulture))
                    {
                        executivo.CartaoEnviado = true;

                        await SendNotificacaoTrocasPendentes(executivo.CodigoUsuario.ToString());

                        if (message.Contains("EFETUADA"))
                        {
                            executivo.CartaoTrocado = true;

                            await MessageService.LoadContatosAsync();

                            await SendNotificacaoTrocasEfetuadas(executivo.CodigoUsuario.ToString());
                        }

                        OnPropertyChanged("TrocarTodos");

                        await DisplayAlertApp("Aviso", message, "Ok");
                    }
                    else if (message.Contains("?"))
                    {
                        if (await DisplayAlertApp("Aviso", message, "Ok", "Cancelar"))
                        {
                            await PushAsync<ConfigVisitCardViewModel>(UserDetails);
                        }
                    }
                    else
                    {
                        await DisplayAlertApp("Aviso", message, "Ok");
                    }
                }
                else
                {
                    await DisplayAlertApp("Aviso", "A troca de cartões só está disponível para participantes que já realizaram checkin no evento.", "Ok");
                }

                LoadingValues = false;
            }
        }

        /// <summary>
        /// Builds the invitation notification shown to the recipients, naming the sender by badge
        /// name and company. userssends is the comma-separated recipient list, and usersremove
        /// carries the sender's own user code.
        /// </summary>
        private async Task SendNotificacaoTrocasPendentes(string codigousuariotrocaspendentes)
        {
            if (!string.IsNullOrEmpty(codigousuariotrocaspendentes) && UserDetails != null)
            {
                await HubService.PostPushNotification(new NotificacaoModel
                {
                    AbrirPagina = TranslateString.TranslateText("ACEITAR"),
                    message = TranslateString.TranslateText("Você recebeu um convite para troca de cartões de") + " " + UserDetails.nomecracha + ", " + TranslateString.TranslateText("da empresa") + " " + UserDetails.empresausuario + "."
                        + Environment.NewLine + Environment.NewLine +
                        TranslateString.TranslateText("Ao aceitar a troca, você concorda em compartilhar seu endereço de e-mail, assim como liberar a troca de mensagens no aplicativo, este contato ficará disponível em sua lista de contatos.") +
                        Environment.NewLine + Environment.NewLine +
                        TranslateString.TranslateText("Caso você decida ignorar este convite a pessoa não será notificada."),
                    submessagent = UserDetails.nomecracha + " " + TranslateString.TranslateText("Quer trocar cartões!"),
                    title = EventoAtual.codigoconvidado.ToString(),
                    titulont = EventoAtual.codigoconvidado.ToString(),
                    typeofnotificationnt = "0",
                    Eventname = EventoAtual.nomeevento,
                    userssends = codigousuariotrocaspendentes,
                    Eventcode = EventoAtual.codigoevento.ToString(),
                    idmodel = EventoAtual.codigoconvidado,
                    usersremove = UserDetails.codigousuario.ToString()
                });
            }
        }

        /// <summary>
        /// Notifies users whose exchange completed; the text names the sender by nomeusuario, and
        /// AbrirPagina is a fixed untranslated value.
        /// </summary>
        private async Task SendNotificacaoTrocasEfetuadas(string codigousuariotrocasefetuadas)
        {
            if (!string.IsNullOrEmpty(codigousuariotrocasefetuadas) && UserDetails != null)
            {
                await HubService.PostPushNotification(new NotificacaoModel
                {
                    AbrirPagina = "SEM DIRECIONAMENTO",
                    message = TranslateString.TranslateText("Agora você já pode se comunicar com") + " " + UserDetails.nomeusuario + " " + 
                        TranslateString.TranslateText("na seção de mensagens do app.") + Environment.NewLine + TranslateString.TranslateText("Clique no botão abaixo e acesse seus contatos."),
                    submessagent = UserDetails.nomeusuario + " " + TranslateString.TranslateText("aceitou seu convite!"),
                    title = EventoAtual.codigoconvidado.ToString(),
                    titulont = EventoAtual.codigoconvidado.ToString(),
                    typeofnotificationnt = "0",
                    Eventname = EventoAtual.nomeevento,
                    userssends = codigousuariotrocasefetuadas,
                    Eventcode = EventoAtual.codigoevento.ToString(),
                    idmodel = EventoAtual.codigoconvidado,
                    usersremove = UserDetails.codigousuario.ToString()
                });
            }
        }
    }
}
