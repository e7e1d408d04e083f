/*
 * Backs the detail screen of a single participant: it shows their card-exchange state and offers
 * card exchange, messaging, e-mail, calling and blocking. It can be built from a participant, in
 * which case a matching entry in the shared MessageService contact list replaces the participant
 * data, or it can be built straight from a contact. A card exchange goes through the hub service,
 * sends a push notification to the other user and updates the button text. Messaging works only
 * once a Contato is known. LoadAsync refreshes the event so that TrocaDisponivel follows the
 * current check-in state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels {
    public class ParticipantesDetailViewModel : BaseViewModel {
        public Participantes Participante { get; set; }
        public Contato Contato { get; set; }

        /// <summary>
        /// Each read of these properties builds a new Command around the matching private method.
        /// None sets a CanExecute check, so the methods do their own guarding.
        /// </summary>
        public ICommand TrocarCartaoCommand { get => new Xamarin.Forms.Command(async () => { await TrocarCartao(); }); }
        public ICommand EnviarMensagemCommand { get => new Xamarin.Forms.Command(async () => { await EnviarMensagem(); }); }
        public ICommand EnviarEmailCommand { get => new Xamarin.Forms.Command(async () => { await EnviarEmail(); }); }
        public ICommand LigarTelefoneCommand { get => new Xamarin.Forms.Command(async () => { await Ligar(); }); }
        public ICommand BloquearContatoCommand { get => new Xamarin.Forms.Command(async () => { await BloquearContato(); }); }
        public ICommand FecharCommand { get => new Xamarin.Forms.Command(async () => { await Fechar(); }); }

        public string ButtonEnviaMsgr {
            get => buttonEnviarMsg;
            set => SetProperty(ref buttonEnviarMsg, value);
        }

        public string ButtonLigarTelefone {
            get => buttonLigarTelefone;
            set => SetProperty(ref buttonLigarTelefone, value);
        }

        public string ButtonEnviarEmail {
            get => buttonEnviarEmail;
            set => SetProperty(ref buttonEnviarEmail, value);
        }

        public string ButtonBloquearContato {
            get => buttonbloquearContato;
            set => SetProperty(ref buttonbloquearContato, value);
        }

        public string TextoBotao {
            get => textobotao;
            set => SetProperty(ref textobotao, value);
        }
        /// <summary>
        /// Exchange is offered only when an event is known, its IsValidDataCheckin is true and the
        /// participant has checked in. The property has no backing field, so its change is
        /// announced by hand in LoadAsync.
        /// </summary>
        public bool TrocaDisponivel {
            get {
                if (this.EventoAtual == null) {
                    return false;
                }
                return this.EventoAtual.IsValidDataCheckin && this.Participante.CheckIn;
            }
        }

        MessageService MessageService;
        public string buttonEnviarMsg;
        public string buttonLigarTelefone;
        public string buttonEnviarEmail;
        public string buttonbloquearContato;

        private string textobotao;

        public ParticipantesDetailViewModel(Participantes participante, Eventos eventoAtual) {
            this.MessageService = MessageService.GetInstance();
            // The contact list is matched on CodigoUsuario. A hit means this user is already a
            // contact, and the participant is rebuilt from that contact, so the contact's data
            // wins over the entry passed in.
            this.Contato = MessageService.ListaContatosBackup.Where(c => c.CodigoUsuario == participante.CodigoUsuario).FirstOrDefault();

            if (this.Contato != null) {
                this.Participante = new Participantes(this.Contato);
            }
            else {
                this.Participante = participante;
            }

            this.EventoAtual = eventoAtual;
            // Must run after Participante is set, because the label is read from its CartaoEnviado
            // and CartaoTrocado flags.
            this.TrocarTextoBotao();
            this.ButtonEnviaMsgr = "ENVIAR MENSAGEM".TranslateText();
            this.ButtonEnviarEmail = "ENVIAR E-MAIL".TranslateText();
            this.ButtonLigarTelefone = "LIGAR".TranslateText();
            this.ButtonBloquearContato = "BLOQUEAR CONTATO".TranslateText();
        }

        public ParticipantesDetailViewModel(Contato contato, Eventos eventoAtual) {
            this.MessageService = MessageService.GetInstance();
            this.Contato = contato;
            this.Participante = new Participantes(contato);
            this.EventoAtual = eventoAtual;
            this.ButtonEnviaMsgr = "ENVIAR MENSAGEM".TranslateText();
            this.ButtonEnviarEmail = "ENVIAR E-MAIL".TranslateText();
            this.ButtonLigarTelefone = "LIGAR".TranslateText();
            this.ButtonBloquearContato = "BLOQUEAR CONTATO".TranslateText();
        }

        async Task Fechar() {
            await this.Navigation.PopAsync();
        }

        public override async Task LoadAsync() {
            // TrocaDisponivel is computed, so it is notified explicitly once the event is
            // replaced.
            this.EventoAtual = await this.HubService.GetEventoAsync();
            OnPropertyChanged(nameof(TrocaDisponivel));
        }

        /// <summary>
        /// Sends one card-exchange request. It is skipped while another request is running
        /// (LoadingValues) or when exchange isn't available. Only the first pair of the result is
        /// read. A value starting with 'TROCA' means the request was registered, and then
        /// 'EFETUADA' in it marks a completed exchange; without it the exchange is pending.
        /// </summary>
        async Task TrocarCartao() {
            if (!this.LoadingValues && this.TrocaDisponivel) {
                var UserDetails = this.serviceBackup.ReadLastBackup<DadosPessoais>();
                this.LoadingValues = true;
                var result = await this.HubService.PostTrocaCartaoAsync(this.Participante.CodigoConvidado.ToString(), this.Participante.CodigoUsuario.ToString());
                var nomeusuario = UserDetails.nomecracha;
                var empresausuario = string.Empty;

                if (!string.IsNullOrEmpty(UserDetails.empresausuario)) {
                    // With empresausuario 'E', the suffix becomes the translated ', da empresa'
                    // followed by ' E', and it is appended after nomecracha in the invitation
                    // text. With no company, nothing is appended.
                    empresausuario = String.Concat(", da empresa".TranslateText(), " ", UserDetails.empresausuario);
                }

                if (result.FirstOrDefault().Value.StartsWith("TROCA", StringComparison.CurrentCulture)) {
                    // Contacts are reloaded first so that, for a completed exchange, the lookup
                    // below finds the new contact and Contato becomes usable for messaging.
                    await this.MessageService.LoadContatosAsync();
                    Participante.CartaoEnviado = true;
                    
                    if (result.FirstOrDefault().Value.Contains("EFETUADA")) {
                        // Completed exchange: tells the user in userssends that they can now talk
                        // in the app's message section. This text uses nomeusuario, not the badge
                        // name.
                        await this.HubService.PostPushNotification(new NotificacaoModel {
                            AbrirPagina = "SEM DIRECIONAMENTO",
                            message = "Agora você já pode se comunicar com".TranslateText() + " " + UserDetails.nomeusuario + " " + "na seção de mensagens do app.".TranslateText() + Environment.NewLine + "Clique no botão abaixo e acesse seus contatos.".TranslateText(),
                            submessagent = UserDetails.nomeusuario + " " + "aceitou seu convite!".TranslateText(),
                            title = this.EventoAtual.codigoconvidado.ToString(),
                            titulont = this.EventoAtual.codigoconvidado.ToString(),
                            typeofnotificationnt = "0",
                            Eventname = this.EventoAtual.nomeevento,
                            userssends = this.Participante.CodigoUsuario.ToString(),
                            Eventcode = this.EventoAtual.codigoevento.ToString(),
                            idmodel = this.EventoAtual.codigoconvidado,
                            usersremove = UserDetails.codigousuario.ToString(),
                        });

                        Contato = MessageService.ListaContatosBackup.Where(c => c.CodigoUsuario == Participante.CodigoUsuario).FirstOrDefault();
                        Participante.CartaoTrocado = true;
                    } else {
                        // Pending exchange: sends an invitation with 'ACEITAR' as the page to
                        // open, the sender's badge name and company, and the sharing terms in the
                        // body.
                        await this.HubService.PostPushNotification(new NotificacaoModel {
                            AbrirPagina = "ACEITAR".TranslateText(),
                            message = "Você recebeu um convite para troca de cartões de".TranslateText() + " " + nomeusuario + empresausuario
                            + "." + Environment.NewLine + Environment.NewLine +
                            "Ao aceitar a troca, você concorda em compartilhar seu endereço de e-mail, assim como liberar a troca de mensagens no aplicativo, este contato ficará disponível em sua lista de contatos.".TranslateText()
                            + Environment.NewLine + Environment.NewLine + "Caso você decida ignorar este convite a pessoa não será notificada.".TranslateText(),
                            submessagent = nomeusuario + " " + "quer trocar cartões!".TranslateText(),
                            title = this.EventoAtual.codigoconvidado.ToString(),
                            titulont = this.EventoAtual.codigoconvidado.ToString(),
                            typeofnotificationnt = "0",
                            Eventname = this.EventoAtual.nomeevento,
                            userssends = this.Participante.CodigoUsuario.ToString(),
                            Eventcode = this.EventoAtual.codigoevento.ToString(),
                            idmodel = this.EventoAtual.codigoconvidado,
                            usersremove = UserDetails.codigousuario.ToString(),
                        });
                    }

                    TrocarTextoBotao();
                }

                // A server message containing '?' is shown as a question. On Ok the user goes to
                // the visit card settings with their own details. Any other message is shown as a
                // plain notice.
                if (result.FirstOrDefault().Value.Contains("?")) {
                    if (await DisplayAlertApp("Aviso", result.FirstOrDefault().Value, "Ok", "Cancelar")) {
                        await this.PushAsync<ConfigVisitCardViewModel>(UserDetails);
                    }
                } else {
                    await DisplayAlertApp("Aviso", result.FirstOrDefault().Value, "Ok");
                }
                this.LoadingValues = false;
            }
        }

        /// <summary>
        /// Three states: not sent gives 'TROCAR CARTÃO DE VISITAS', sent and accepted gives 'TROCA
        /// EFETUADA', and sent but not accepted gives 'TROCA PENDENTE'. Each text is translated.
        /// </summary>
        void TrocarTextoBotao() {
            if (!this.Participante.CartaoEnviado) {
                this.TextoBotao = "TROCAR CARTÃO DE VISITAS".TranslateText();
            } else {
                if (this.Participante.CartaoTrocado) {
                    this.TextoBotao = "TROCA EFETUADA".TranslateText();
                } else {
                    this.TextoBotao = "TROCA PENDENTE".TranslateText();
                }
            }
        }

        async Task EnviarMensagem() {
            // Messaging needs a Contato, which exists only when this user is in the shared contact
            // list; otherwise the tap does nothing.
            if (this.Contato != null) {
                await this.PushAsync<MensagemViewModel>(MessageService, this.Contato);
            }
        }

        async Task EnviarEmail() {
            // Whether e-mail is possible is judged on the contact's address, but the mailto link
            // uses Participante.Emailusuario.
            if (!string.IsNullOrEmpty(this.Contato?.EmailUsuario)) {
                Device.OpenUri(new Uri("mailto:" + this.Participante.Emailusuario));
            } else {
                await this.DisplayAlertApp("Aviso", this.Participante.ApelidoPessoa + " "  + "não está compartilhando o e-mail.".TranslateText(), "Ok");
            }
        }

        async Task Ligar() {
            // The check uses the contact's phone, but the number dialed comes from Participante.
            // An ArgumentNullException from the dialer leads to the same not-sharing notice.
            if (!string.IsNullOrEmpty(this.Contato?.TelefoneUsuario)) {
                try {
                    PhoneDialer.Open(this.Participante.TelefoneUsuario);
                }
                catch (ArgumentNullException ex) {
                    _ = ex;
                    await this.DisplayAlertApp("Aviso", this.Contato.ApelidoPessoa + " " + "não está compartilhando o telefone ou não possui telefone cadastrado.".TranslateText(), "Ok");
                    return;
                }
            } else {
                await this.DisplayAlertApp("Aviso", this.Participante.ApelidoPessoa + " " + "não está compartilhando o telefone ou não possui telefone cadastrado.".TranslateText(), "Ok");
            }
        }

        /// <summary>
        /// Sends this participant's CodigoConvidado to the hub's block update. A message containing
        /// 'SUCESSO' copies the returned status into Bloqueado; any other message is shown as it
        /// is. The LoadingValues guard stops a second tap from sending another request.
        /// </summary>
        async Task BloquearContato() {
            if (!LoadingValues) {
                LoadingValues = true;
                var result = await this.HubService.UpdateContatoBloquadoAsync(Participante.CodigoConvidado);
                if (result.message.Contains("SUCESSO")) {
                    Participante.Bloqueado = result.status;
                } else {
                    await this.DisplayAlertApp("Aviso", result.message, "Ok");
                }
                LoadingValues = false;
            }
        }
    }
}
