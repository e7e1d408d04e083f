/*
 * Runs one chat conversation with a Contato through MessageService. The constructor cancels
 * pending push notifications for the contact. LoadAsync subscribes to incoming messages and read
 * receipts, marks every unread received message as read on the server and in the stored contact,
 * then connects. EnviarMensagem adds the typed text to the conversation at once and sends it. It
 * first offers to unblock a blocked contact and passes each send through a one-slot semaphore.
 */
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class MensagemViewModel : BaseViewModel
    {
        #region Properties
        public MessageService MessageService;
        #endregion

        #region Variables
        string mensagem;
        string msgTXT;
        #endregion

        #region TemplateValues
        public Contato Contato { get; set; }
        #endregion

        #region Command's
        public ICommand EnviarMensagemCommand => new Command(async () => await EnviarMensagem());

        #endregion

        #region Methods_Public
        /// <summary>
        /// Starts with one slot, so only one send at a time reaches MessageService.
        /// </summary>
        public SemaphoreSlim Semaphore { get; set; }
        #endregion

        #region Methods_Public
        public string Mensagem
        {
            get => mensagem;
            set => SetProperty(ref mensagem, value);
        }
        public string MsgTXT
        {
            get => msgTXT;
            set => SetProperty(ref msgTXT, value);
        }

        public MensagemViewModel(MessageService messageService, Contato contato) : base()
        {
            Semaphore = new SemaphoreSlim(1);

            MessageService = messageService;
            Contato = contato;
            
            // traducao is read right after Text is set, so MsgTXT gets the translation of
            // "Mensagem".
            TranslateString.Text = "Mensagem";
            MsgTXT = TranslateString.traducao;

            IPushCancel iPushCancel = DependencyService.Get<IPushCancel>();
            // Clears notifications for this contact's user code, since the conversation is now
            // open.
            iPushCancel.CancelPush(contato.CodigoUsuario);
        }
        public override async Task LoadAsync()
        {
            OnPropertyChanged("Contato");

            // Incoming messages for the open contact are marked read at once, locally and through
            // UpdateLidaMensagensAsync and ReadMessage; messages for other contacts are ignored
            // here.
            MessagingCenter.Subscribe<MessageService, Mensagem>(this, "AddMensagemPage", async (sender, arg) =>
            {
                if (arg.CodigoUsuario == Contato.CodigoUsuario)
                {
                    arg.Lida = true;
                    await MessageService.UpdateLidaMensagensAsync(new List<int>() { arg.IdMensagem });
                    await MessageService.ReadMessage(Contato.CodigoUsuario, arg.IdMensagem);
                }
            });

            // A read receipt for a message in this conversation sets its Lida flag and saves the
            // contact through AddOrUpdateContatosAsync.
            MessagingCenter.Subscribe<MessageService, int>(this, "ReadMensagemPage", async (sender, arg) =>
            {
                Mensagem mensagem = Contato.Mensagens.FirstOrDefault(c => c.IdMensagem == arg);
                if (mensagem != null)
                {
                    mensagem.Lida = true;
                    MessageService.AddOrUpdateContatosAsync(Contato);
                }
            });

            if (Device.RuntimePlatform == Device.iOS)
            {
                MessageReceived messageReceived = new MessageReceived();
                messageReceived.IsReceivedPush = false; // limpa lastbackup, caso a notificação recebida seja aberta e não o app
                serviceBackup.WriteLastBackup(messageReceived);
            }

            List<int> idMensagemLista = new List<int>();
            // Only received messages are checked. Example: three unread incoming messages give
            // three ReadMessage calls, then one AddOrUpdateContatosAsync and one
            // UpdateLidaMensagensAsync with all three ids.
            foreach (Mensagem mensagem_ in Contato.Mensagens.Where(p => !p.IsSender)) //Atualizar mensagens não lidas
            {
                if (!mensagem_.Lida)
                {
                    await MessageService.ReadMessage(Contato.CodigoUsuario, mensagem_.IdMensagem);
                    idMensagemLista.Add(mensagem_.IdMensagem);
                    mensagem_.Lida = true;
                }
            }

            // Nothing is saved when every message was already read.
            if (idMensagemLista.Count > 0)
            {
                await MessageService.AddOrUpdateContatosAsync(Contato);
                await MessageService.UpdateLidaMensagensAsync(idMensagemLista);
            }

            LoadingValues = false;
            await MessageService.Connect();
        }

        async Task EnviarMensagem()
        {
            // Blank or whitespace-only input sends nothing.
            if (!string.IsNullOrWhiteSpace(Mensagem))
            {
                if (Contato.Bloqueado)
                {
                    // LoadingValues keeps a second tap from opening another unblock prompt while
                    // one is open; in that case the check below still returns while the contact is
                    // blocked.
                    if (!LoadingValues)
                    {
                        LoadingValues = true;
                        if (await DisplayAlertApp("Aviso", "Desbloquear " + Contato.ApelidoPessoa + " para enviar uma mensagem?", "Desbloquear", "Cancelar"))
                        {
                            var votacaoResponse = await HubService.UpdateContatoBloquadoAsync(Contato.CodigoConvidado);
                            // Success is judged by "SUCESSO" in the response text, and Bloqueado
                            // then takes the returned status.
                            if (votacaoResponse.message.Contains("SUCESSO"))
                            {
                                Contato.Bloqueado = votacaoResponse.status;
                            }
                            else
                            {
                                await DisplayAlertApp("Aviso", votacaoResponse.message, "Ok");
                            }
                        }
                        LoadingValues = false;
                    }

                    // Declining, a failed unblock, or a prompt already open all end here without
                    // sending.
                    if (Contato.Bloqueado)
                    {
                        return;
                    }
                }

                Mensagem mensagem_ = new Mensagem()
                {
                    Texto = Mensagem.Trim(),
                    IsSender = true,
                    Lida = false,
                    Status = "enviando",
                    DataEnvio = DateTime.Now
                };

                // Clearing the input before the send lets the user type the next message right
                // away.
                Mensagem = "";

                // The message appears in the conversation with status "enviando" before the server
                // is contacted.
                Contato.Mensagens.Add(mensagem_);

                // The wait makes sends run one after another, so LastMessage still refers to this
                // message while SendMessage runs; finally frees the slot even if sending throws.
                await Semaphore.WaitAsync();
                try
                {
                    MessageService.LastMessage = mensagem_;

                    DadosPessoais DadosPessoais = serviceBackup.ReadLastBackup<DadosPessoais>();

                    // The sender's badge name from the saved personal data goes along with the
                    // message.
                    await MessageService.SendMessage(Contato.CodigoUsuario, mensagem_, DadosPessoais.nomecracha);
                }
                finally
                {
                    Semaphore.Release();
                }
            }
        }
        #endregion
    }
}
