/*
 * Prepares the app's main screen. When a stored login has a nonzero user code and the platform is
 * not UWP, LoadAsync connects SignalR, loads contacts, connects the message service and registers
 * the stored push token. It then backs up the current event's lists and routes a pending
 * notification either to the notification detail page or to a chat. Notification state (NotifyNew,
 * IsNotification and App.isNotifyAndroid) is cleared before navigating, so the same notification
 * is not handled again. LoadingValues stays true while LoadAsync runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using Xamarin.Forms;
using _TALLEMEX.Abstractions;
using _TALLEMEX.UI.Controls;

namespace _TALLEMEX.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Set from the constructor; when true, the event-list backup in LoadAsync is skipped
        /// unless IsLoginFirstAcess is set.
        /// </summary>
        public bool TrocaPage;

        public MainViewModel(IHubApiService hub, bool isNotification, NotificationsModel notifyReceived, bool trocaPage, bool isLoginFirstAcess)
        {
            // The command's can-execute reads IsEnabled, which ExecuteInformacoesPage turns off
            // while navigating.
            showInformacoes = new Command(async () => await ExecuteInformacoesPage(), () => IsEnabled);
            HubServiceMain = hub;
            // The hub is stored both as HubServiceMain and as the base HubService; LoadAsync and
            // push registration use both.
            HubService = hub;
            IsNotification = isNotification;
            NotifyNew = notifyReceived;
            TrocaPage = trocaPage;
            IsLoginFirstAcess = isLoginFirstAcess;


            Backupsevento = new ControlBackup();
        }

        public ICommand showInformacoes { get; }

        public IHubApiService HubServiceMain { get; set; }
        public bool IsNotification { get; set; }
        public NotificationsModel NotifyNew { get; set; }
        public string SelectedAgendaDay { get; set; }
        public bool IsLoginFirstAcess { get; set; }


        ControlBackup Backupsevento;

        public async Task ExecutePushRegistrationAppUser(Login login)
        {
            try
            {
                var backupPush = this.serviceBackup.ReadLastBackup<PushModel>();
                // Registration needs a nonzero user code and a non-empty stored token, and the
                // token is sent only when a connection is available.
                if (login.codigousuario != 0 && backupPush != null && !string.IsNullOrEmpty(backupPush.TokenPush))
                {
                    serviceBackup.WriteLastBackup(backupPush);
                    var convidado = new Login();

                    if (await ConnectionsService.VerifyConnect())
                    {
                        await HubService.InsertNotificationBaseAsync(backupPush.TokenPush, login.codigousuario.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to the console, so they do not stop LoadAsync.
                System.Console.WriteLine("ERRO: " + ex.Message);
            }

        }

        public override async Task LoadAsync()
        {
            LoadingValues = true;

            var contatos = serviceBackup.ReadLastBackup<Login>();
            // Messaging and push setup run only for a logged-in user with a nonzero code, and not
            // on UWP.
            if (contatos.codigousuario != 0 && Device.RuntimePlatform != Device.UWP)
            {
                ConnectSignalr(contatos, HubService);
                await messageService.LoadContatosAsync();
                await messageService.Connect();

                await ExecutePushRegistrationAppUser(contatos);
            }

            // The event that MainPage set as the current one at the start: its lists are backed up
            var evento = HubServiceMain.EventoAtual();
            // Backup runs when there is a current event and either both TrocaPage and
            // IsNotification are false or this is a first-access login; && binds tighter than ||.
            if (evento != null && (!TrocaPage && !IsNotification || IsLoginFirstAcess))
            {
                // Inactive events starting at least a month from today, except the two excluded
                // tipoevento values, use the next-events backup; an event 40 days ahead qualifies,
                // one 10 days ahead does not.
                if (evento.DataInicio.Date.AddMonths(-1) >= DateTime.Now.Date && !evento.eventoAtivo && evento.tipoevento != 3084 && evento.tipoevento != 3147)
                {
                    Backupsevento.GetBackupListsEventFromNextEventsApp(evento);
                }
                else
                {
                    Backupsevento.GetBackupListsEventFromApp(evento);
                }
            }

            #region IS ANDROID
            if (NotifyNew != null)
            {
                // A non-chat notification opens the notification detail page, and its state is
                // cleared first so a later load does not reopen it.
                if ((IsNotification == true || App.isNotifyAndroid == true) && NotifyNew.AbrirPagina != "ChatMessage")
                {
                    var notify = NotifyNew;
                    App.isNotifyAndroid = false;
                    NotifyNew = null;
                    IsNotification = false;

                    var masterpage = GetMaster();
                    if (this.messageService != null)
                    {
                        (masterpage.Detail as NavigationPage).BarBackgroundColor = (Color)Application.Current.Resources["YelowCollorDefault"];

                        await this.PushAsync<NotificacoesDetailViewModel>(notify, messageService);
                    }
                }
                else if (NotifyNew.AbrirPagina == "ChatMessage" && NotifyNew.IdMsg > 0)
                {
                    try
                    {
                        if (this.messageService != null)
                        {
                            // The chat notification's IdMsg is matched to contact user codes by
                            // string comparison; if no contact matches, nothing is cleared or
                            // opened.
                            var contato = this.messageService.ListaContatosBackup
                                ?.Where(c => c.CodigoUsuario.ToString() == NotifyNew.IdMsg.ToString())
                                .FirstOrDefault();

                            if (contato != null)
                            {
                                App.isNotifyAndroid = false;
                                NotifyNew = null;
                                IsNotification = false;
                                await this.PushAsync<MensagemViewModel>(this.messageService, contato);
                            }
                        }
                        else
                        {
                            // Without a message service, the contact list page opens instead of a
                            // specific chat.
                            App.isNotifyAndroid = false;
                            NotifyNew = null;
                            IsNotification = false;
                            await this.PushAsync<MensagemContatoViewModel>();
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            #endregion


            LoadingValues = false;
        }

        private async Task ExecuteInformacoesPage()
        {
            // IsEnabled is off during navigation, which also makes the showInformacoes can-execute
            // false.
            IsEnabled = false;

            await this.PushAsync<InformacoesViewModel>(EventoAtual);

            IsEnabled = true;
        }
    }
}
