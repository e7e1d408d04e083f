/*
 * View model for the screen showing one received notification, acting on its AbrirPagina value.
 * "SEM DIRECIONAMENTO" hides the action button, "ACEITAR" accepts a contact-card exchange, "CLIQUE
 * AQUI" opens the notification's link, and any other value is matched against the event's menu
 * titles to open that page. The constructor fills display fields from the notification and the
 * backed-up event list. LoadAsync then marks the notification read on the server and in the
 * backup, and cancels its push. ExecuteNotifyPageCommand may first call ExecuteEventNotify, which
 * calls TrocaEventosApp to switch the app to the notification's event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using _TALLEMEX.UI.Menu;
using _TALLEMEX.Services;
using _TALLEMEX.View;
using _TALLEMEX.Models;
using _TALLEMEX.UI.Util;
using _TALLEMEX.Service;
using Rg.Plugins.Popup.Services;
using System.Text.RegularExpressions;
using _TALLEMEX.Abstractions;
using _TALLEMEX.UI.Controls;
using System.Resources;

namespace _TALLEMEX.ViewModels
{
    public class NotificacoesDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// The notification on screen. The constructor may blank its Titulo, and LoadAsync can
        /// replace it with the newest backed-up notification when the backup list is empty.
        /// </summary>
        public NotificationsModel NotificationDetail { get; set; }
        /// <summary>
        /// Event whose codigoevento matches the notification's CodigoEvento. It is null when the
        /// backup has events but none match. ExecuteNotifyPageCommand treats null or a codigoevento
        /// of zero or less as an event that is no longer active.
        /// </summary>
        public Models.Eventos eventoAtual;

        /*INTERFACE*/
        private double widthImage;
        public double WidthImage
        {
            get { return widthImage; }
            set
            {
                SetProperty(ref widthImage, value);

            }
        }


        private string eventoData;
        /// <summary>
        /// When the notification arrived: DataReceivedPush when present, otherwise the current time
        /// as day/month/year and 24-hour hours:minutes.
        /// </summary>
        public string EventoData
        {
            get { return eventoData; }
            set
            {
                SetProperty(ref eventoData, value);
            }
        }
        private string eventoColor;

        /// <summary>
        /// Hex colour string of the event's title colour. The constructor and LoadAsync fall back
        /// to the GrayBarCollorDefault resource colour when it is empty.
        /// </summary>
        public string EventoColor
        {
            get { return eventoColor; }
            set
            {
                SetProperty(ref eventoColor, value);
            }
        }

        private string userReceived;

        /// <summary>
        /// For "ACEITAR" notifications this holds the notification's original Titulo. It is later
        /// sent, with commas removed, to PostTrocaCartaoAsync.
        /// </summary>
        public string UserReceived
        {
            get { return userReceived; }
            set
            {
                SetProperty(ref userReceived, value);
            }
        }

        /// <summary>
        /// Used by ExecuteEventNotify to load the backup lists of the event being switched to.
        /// </summary>
        private ControlBackup Backupsevento;
        private bool enableButtonPagesNotify;

        /// <summary>
        /// Together with VisibleButtonPagesNotify, false for "SEM DIRECIONAMENTO" and true for
        /// every other AbrirPagina once LoadAsync has finished.
        /// </summary>
        public bool EnableButtonPagesNotify
        {
            get { return enableButtonPagesNotify; }
            set
            {
                SetProperty(ref enableButtonPagesNotify, value);
            }
        }
        private bool visibleButtonPagesNotify;
        public bool VisibleButtonPagesNotify
        {
            get { return visibleButtonPagesNotify; }
            set
            {
                SetProperty(ref visibleButtonPagesNotify, value);
            }
        }
        private bool activeButtonPagesNotify;

        /// <summary>
        /// Turned on for "ACEITAR" notifications and turned off once the exchange is confirmed.
        /// </summary>
        public bool ActiveButtonPagesNotify
        {
            get { return activeButtonPagesNotify; }
            set
            {
                SetProperty(ref activeButtonPagesNotify, value);
            }
        }
        private bool activeRejectNotify;

        /// <summary>
        /// Set true in LoadAsync for "ACEITAR" and again after an accepted exchange; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool ActiveRejectNotify
        {
            get { return activeRejectNotify; }
            set
            {
                SetProperty(ref activeRejectNotify, value);
            }
        }
        private bool titleNotify;
        /// <summary>
        /// True by default; LoadAsync sets it false only for "ACEITAR" notifications.
        /// </summary>
        public bool TitleNotify
        {
            get { return titleNotify; }
            set
            {
                SetProperty(ref titleNotify, value);
            }
        }

        bool isClosing;
        /// <summary>
        /// Guards the back command. It starts true and the first accepted back press sets it false,
        /// so later presses on this instance do nothing.
        /// </summary>
        public bool IsClosing
        {
            get {
                return isClosing;
            }
            set {
                SetProperty(ref isClosing, value);
            }
        }

        public NotificacoesDetailViewModel(NotificationsModel notifySelected, MessageService messageService)
        {
            IsClosing = true;
            NotificationDetail = notifySelected;
            this.messageService = messageService;
            // Takes the binding context of the root page of the application's navigation stack.
            // The as-cast yields null when that context is not a MainViewModel, and the cleanup
            // below is then skipped.
            var mainPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault().BindingContext as MainViewModel;
            if (mainPage != null && mainPage.NotifyNew != null)
            {
                // The new-notification flags are cleared only when the opened notification is the
                // one MainViewModel holds as new. Opening an older notification leaves that
                // indicator on.
                if(mainPage.NotifyNew.IdMsg == notifySelected.IdMsg)
                {
                    /*LIMPANDO NOTIFY OBJ*/
                    App.isNotifyAndroid = false;
                    mainPage.NotifyNew = null;
                    mainPage.IsNotification = false;
                }
            }

            /*LOAD MENUS*/
            if (notifySelected.AbrirPagina.ToUpper().Trim().ToString() == "SEM DIRECIONAMENTO")
            {
                // The comparison is made on the upper-cased, trimmed text, so " sem direcionamento
                // " also hides the button.
                VisibleButtonPagesNotify = false;
                EnableButtonPagesNotify = false;
            }

            if (notifySelected.AbrirPagina.Trim().ToUpper() == "ACEITAR")
            {
                // For "ACEITAR" the title is moved into UserReceived and cleared on the passed-in
                // notification object, so the title area no longer shows it.
                UserReceived = notifySelected.Titulo;
                notifySelected.Titulo = string.Empty;
                ActiveButtonPagesNotify = true;
            }


            Backupsevento = new ControlBackup();

            /*Recebendo eventos da lista de backup*/
            var eventosBackup = serviceBackup.ReadLastBackup<Eventos>(true);
            // ReadLastBackup with true returns the stored event collection, or null when none
            // exists. A non-null list with no matching code leaves eventoAtual null, not an empty
            // Eventos.
            if (eventosBackup != null)
            {
                eventoAtual = eventosBackup.FirstOrDefault(x => x.codigoevento.ToString() == notifySelected.CodigoEvento);
            }
            else
            {
                eventoAtual = new Models.Eventos();
            }

            TitleNotify = true;
            // The backup is read again and a missing list becomes empty. When no event matches,
            // EventoColor stays unset and the fallback below supplies a colour.
            var eventosRead = (serviceBackup.ReadLastBackup<Eventos>(true) ?? Enumerable.Empty<Eventos>()).ToList();
            var evento = eventosRead.Where(x => x.codigoevento.ToString() == notifySelected.CodigoEvento).FirstOrDefault();
            if (evento != null)
            {
                EventoColor = evento.cortitulos;
                EventColor = evento.cortitulos;
                EventLogo = "";
                EventLogo = evento.logotipo;
            }
            if (string.IsNullOrEmpty(EventoColor))
            {
                // Builds a "#"-prefixed hex string from the app resource GrayBarCollorDefault, so
                // the view always has a colour string to bind.
                EventoColor = "#" + ((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex();
            }


            if (!string.IsNullOrEmpty(notifySelected.DataReceivedPush))
            {
                EventoData = notifySelected.DataReceivedPush;
            }
            else
            {
                EventoData = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
            }
            /*Filtrando a mensagem removendo as mensagens*/
            if (Regex.IsMatch(notifySelected.Titulo, @"^\d+$"))
            {
                // Titles made only of digits, for example "4521", match ^\d+$ and are cleared. An
                // empty title does not match, so it is left as is.
                notifySelected.Titulo = string.Empty;
            }


        }

        #region ICommand

        #region ExecuteEventNotify
        /// <summary>
        /// Returns the master page when navigation can go on, or null when no events are available.
        /// The app's current event is replaced only when the main page shows a different event from
        /// the notification's.
        /// </summary>
        public async Task<MasterDetailPage> ExecuteEventNotify()
        {
            LoadingValues = true;
            // Only a MainPage is handled. Any other master page, or null, is returned unchanged
            // after the loading flag is cleared.
            var master = GetMaster();
            MainPage main = master as MainPage;
            if (main != null)
            {
                /*RECEBENDO EVENTOS SALVOS*/
                var eventos = this.serviceBackup.ReadLastBackup<Eventos>(true);
                // The API is queried only when a non-empty backup exists. With an empty or missing
                // backup, eventos stays empty and the alert branch below runs.
                if (eventos != null && eventos.Count() > 0)
                {
                    //fim da chamada para buscar eventos na api(caso o usuario clique no acesso rapido,pode ser que nao tenha mais eventos cadastrados
                    eventos = await this.HubService.GetEventosAsync();
                }
                if (eventos != null && eventos.Count() > 0)
                {
                    // Every event's flags are reset, then set on the events whose code matches. If
                    // codes repeat, each match is flagged and the last one becomes eventoAtual.
                    foreach (var item in eventos)
                    {
                        item.IsCurrentEvent = false;
                        item.eventoatual = false;
                        if (item.codigoevento.ToString() == NotificationDetail.CodigoEvento)
                        {
                            item.IsCurrentEvent = true;
                            item.eventoatual = true;
                            eventoAtual = item;
                        }
                    }
                    // When the main page already shows this event, nothing is switched or written,
                    // and the method falls through to return master.
                    if (main.EventoAtual == null || main.EventoAtual.codigoevento.ToString() != NotificationDetail.CodigoEvento)
                    {
                        // Switching events needs a connection. When offline, the alert is shown
                        // and control reaches the final return, so the caller still gets master
                        // and navigates within the current event.
                        if (await ConnectionsService.VerifyConnect())
                        {
                            // The refreshed list, with the new current-event flags, is saved
                            // before the event's backup lists are loaded.
                            this.serviceBackup.WriteLastBackup<Eventos>(eventos);


                            // Worked example: an event starting in 45 days gives a date one month
                            // earlier, about 15 days ahead, which is not before today. If it is
                            // also not eventoAtivo and its tipoevento is neither 3084 nor 3147,
                            // the next-events lists are loaded. An event starting in 10 days takes
                            // the regular path.
                            if (eventoAtual.DataInicio.Date.AddMonths(-1) >= DateTime.Now.Date && !eventoAtual.eventoAtivo && eventoAtual.tipoevento != 3084 && eventoAtual.tipoevento != 3147)
                            {

                                Backupsevento.GetBackupListsEventFromNextEventsApp(eventoAtual);
                            }
                            else
                            {
                                Backupsevento.GetBackupListsEventFromApp(eventoAtual);
                            }
                            // A service bound to the new event is created first, because
                            // TrocaEventosApp copies this HubService into the main, master and
                            // detail view models.
                            HubService = new HubApiService(eventoAtual);
                            // TrocaEventosApp is async void and cannot be awaited. It returns at
                            // its first incomplete await, so its detail-page rebuild may still be
                            // running when this method pops to root and returns.
                            TrocaEventosApp(eventoAtual);
                            await Navigation.PopToRootAsync();
                            LoadingValues = false;
                            return master;
                        }
                        else
                        {
                            await DisplayAlertApp("Aviso", "Você está tentando prosseguir para página selecionada " + NotificationDetail.AbrirPagina + " no evento " + NotificationDetail.Evento + ", verifique sua conexão e tente novamente, não é possivel trocar de evento sem conexão com a internet.", "OK");
                        }
                    }
                }
                else
                {
                    // Neither the backup nor the API gave any events, so the user is warned and
                    // null tells the caller to stop.
                    await DisplayAlertApp("Aviso", "Você está tentando prosseguir para página selecionada " + NotificationDetail.AbrirPagina + " no evento " + NotificationDetail.Evento + ", verifique sua conexão e tente novamente, não é possivel trocar de evento sem conexão com a internet.", "OK");
                    LoadingValues = false;
                    return null;
                }

            }
            LoadingValues = false;
            return master;
        }
        #endregion

        #region TrocaEventosApp
        /// <summary>
        /// Pushes the chosen event, its colour, logo and HubService into the MainViewModel, the
        /// MasterViewModel and the root detail view model. The root detail page is chosen by how
        /// close the event start is. Being async void, it logs its exceptions to the console, since
        /// no caller can observe them.
        /// </summary>
        public async void TrocaEventosApp(Eventos eventoAtual)
        {

            try
            {
                var master = GetMaster();
                MainPage mainPage = master as MainPage;
                if (mainPage != null)
                {
                    // Direct cast: the main page's binding context must be a MainViewModel or the
                    // catch below is reached.
                    MainViewModel viewModelMain = (MainViewModel)mainPage.BindingContext;
                    viewModelMain.HubService = HubService;
                    viewModelMain.HubServiceMain = HubService;
                    viewModelMain.EventColor = eventoAtual.cortitulos;
                    OnPropertyChanged("EventColor");

                    mainPage.EventoAtual = eventoAtual;
                    // Keeps the inherited EventoAtual property and the eventoAtual argument the
                    // same object, which the colour checks further down rely on.
                    this.EventoAtual = eventoAtual;
                    MasterPage masterPage = master.Master as MasterPage;

                    if (masterPage != null)
                    {

                        MasterViewModel viewModelMaster = (MasterViewModel)masterPage.BindingContext;
                        viewModelMaster.HubService = HubService;
                        viewModelMaster.EventoAtual = eventoAtual;
                        viewModelMaster.EventColor = eventoAtual.cortitulos;
                        viewModelMaster.EventLogo = eventoAtual.logotipo;
                        // ShowMenu is called only after the master view model's service, event,
                        // colour and logo are set.
                        viewModelMaster.ShowMenu(eventoAtual);
                    }

                    // Worked example: an event starting in 20 days gives 10 days ago, which is not
                    // after today, so DetailPage is used. An event starting in 40 days gives 10
                    // days ahead, so InformacoesPage is used.
                    if (eventoAtual.DataInicio.Date.AddDays(-30) <= DateTime.Now.Date)
                    {
                        // An existing DetailPage at the root is updated in place. Otherwise a new
                        // NavigationPage replaces mainPage.Detail.
                        DetailPage viewPage = master.Detail.Navigation.NavigationStack.FirstOrDefault() as DetailPage;
                        if (viewPage != null)
                        {
                            if (!string.IsNullOrEmpty(eventoAtual.cortitulos))
                            {
                                // Color.FromHex is given the event colour only when it is
                                // non-empty.
                                viewPage.detailButton.BackgroundColor = Color.FromHex(eventoAtual.cortitulos);
                            }
                            DetailViewModel viewModel = (DetailViewModel)viewPage.BindingContext;
                            viewModel.EventoAtual = eventoAtual;
                            viewModel.HubService = HubService;
                            viewModel.EventColor = eventoAtual.cortitulos;
                            OnPropertyChanged("EventoAtual");
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(this.EventoAtual.cortitulos))
                            {
                                // The fallback colour is written into the event object itself, so
                                // the FromHex call on the bar colour below always gets a value.
                                eventoAtual.cortitulos = "#" + ((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex();
                            }
                            mainPage.Detail = new NavigationPage(new DetailPage { BindingContext = new DetailViewModel(eventoAtual) { LoadingValues = true } }) { BarBackgroundColor = Color.FromHex(eventoAtual.cortitulos) };
                            // The view model is read back from the new Detail's root page so its
                            // LoadAsync can be awaited. It was created with LoadingValues already
                            // true.
                            var DetailViewModel = (DetailViewModel)master.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext;
                            await DetailViewModel.LoadAsync();
                        }
                    }
                    else
                    {

                        // Mirrors the DetailPage branch for events starting more than 30 days from
                        // today.
                        InformacoesPage viewPage = master.Detail.Navigation.NavigationStack.FirstOrDefault() as InformacoesPage;
                        if (viewPage != null)
                        {

                            InformacoesViewModel viewModel = (InformacoesViewModel)viewPage.BindingContext;
                            viewModel.EventoAtual = eventoAtual;
                            viewModel.HubService = HubService;
                            viewModel.EventColor = eventoAtual.cortitulos;
                            // The logo is set straight on the page's LogoEvento image as well as
                            // through the view model's properties.
                            viewPage.LogoEvento.Source = eventoAtual.logotipo;
                            OnPropertyChanged("EventoAtual");
                        }
                        else
                        {
                            if (EventoAtual == null || string.IsNullOrEmpty(this.EventoAtual.cortitulos))
                            {
                                eventoAtual.cortitulos = "#" + ((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex();
                            }
                            mainPage.Detail = new NavigationPage(new InformacoesPage { BindingContext = new InformacoesViewModel(this.EventoAtual) { LoadingValues = true } }) { BarBackgroundColor = Color.FromHex(eventoAtual.cortitulos) };
                            // The new view model was constructed with this.EventoAtual. Its logo,
                            // event, service and colour are then assigned before it loads.
                            var InformacoesViewModel = (InformacoesViewModel)master.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext;
                            InformacoesViewModel.EventLogo = eventoAtual.logotipo;
                            InformacoesViewModel.EventoAtual = eventoAtual;
                            InformacoesViewModel.HubService = HubService;
                            InformacoesViewModel.EventColor = eventoAtual.cortitulos;
                            await InformacoesViewModel.LoadAsync();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
            }

        }
        #endregion

        #region LoadAsync
        /// <summary>
        /// Sets the buttons by AbrirPagina and, for "ACEITAR", reloads contacts. It marks the
        /// notification opened on the server and in the backup list, cancels its push, and applies
        /// default logo and colour. Any exception is logged and the loading flag is cleared.
        /// </summary>
        public async override Task LoadAsync()
        {
            try
            {
                LoadingValues = true;
                TitleNotify = true;
                if (NotificationDetail != null)
                {
                    if (NotificationDetail.AbrirPagina.Trim().ToUpper() == "SEM DIRECIONAMENTO")
                    {
                        VisibleButtonPagesNotify = false;
                        EnableButtonPagesNotify = false;
                    }
                    if (NotificationDetail.AbrirPagina.Trim().ToUpper() == "ACEITAR")
                    {
                        TitleNotify = false;
                        ActiveButtonPagesNotify = true;
                        ActiveRejectNotify = true;
                        var user = serviceBackup.ReadLastBackup<Login>();
                        if (messageService != null)
                        {
                            // Contacts are reloaded only when the constructor received a
                            // MessageService.
                            await messageService.LoadContatosAsync();
                        }
                    }

                    /*LIMPANDO A PUSH RECEBIDA*/
                    if (Device.RuntimePlatform == "iOS")
                    {
                        // On iOS only, the stored received-push record is overwritten with
                        // IsReceivedPush false.
                        NotifyModelReceived notifyModelReceived = new NotifyModelReceived();
                        notifyModelReceived.IsReceivedPush = false;
                        serviceBackup.WriteLastBackup<NotifyModelReceived>(notifyModelReceived);
                    }


                    // The server is told only on the first opening (VerificaAbertura true). The
                    // flag is then cleared so reopening does not post again.
                    if (NotificationDetail.VerificaAbertura == true)
                    {
                        await HubService.PostMarkupNotificationFromMyList(NotificationDetail.IdMsg.ToString());
                        NotificationDetail.VerificaAbertura = false;
                    }
                    var notifyList = serviceBackup.ReadLastBackup<NotificationsModel>(true);
                    NotificationDetail.VerificaAbertura = false;
                    if (notifyList != null && notifyList.Any())
                    {
                        // Every backed-up entry with the same IdMsg is marked opened. The platform
                        // IPushCancel service then cancels the push with that id, but only for ids
                        // above zero.
                        foreach (var item in notifyList)
                        {
                            if (NotificationDetail.IdMsg == item.IdMsg)
                            {
                                item.VerificaAbertura = false;
                            }
                        }
                        if (NotificationDetail.IdMsg > 0)
                        {
                            DependencyService.Get<IPushCancel>().CancelPush(NotificationDetail.IdMsg);
                        }

                        // Saved newest first, by IdMsg descending: ids 5, 12, 9 are written as 12,
                        // 9, 5.
                        List<NotificationsModel> orderedListaReceived = notifyList.OrderByDescending(x => x.IdMsg).ToList();
                        serviceBackup.WriteLastBackup<NotificationsModel>(orderedListaReceived);
                    }
                    else
                    {
                        if (notifyList != null && notifyList.Count() > 0)
                        {
                            var lastId = notifyList.OrderByDescending(x => x.IdMsg).FirstOrDefault().IdMsg;
                            foreach (var notify in notifyList)
                            {
                                if (notify.IdMsg == lastId)
                                {
                                    NotificationDetail = notify;
                                    notify.VerificaAbertura = false;
                                    DependencyService.Get<IPushCancel>().CancelPush(notify.IdMsg);
                                }
                            }
                        }
                        // Raised because NotificationDetail may have been replaced above and the
                        // view must rebind to it.
                        OnPropertyChanged("NotificationDetail");
                        if (notifyList != null)
                        {
                            List<NotificationsModel> orderedListaReceivedExternal = notifyList.OrderByDescending(x => x.IdMsg).ToList();
                            serviceBackup.WriteLastBackup<NotificationsModel>(orderedListaReceivedExternal);
                        }
                    }
                    // This final choice overrides whatever the constructor and the earlier checks
                    // set for the two button flags.
                    if (NotificationDetail.AbrirPagina.Trim().ToUpper() != "SEM DIRECIONAMENTO")
                    {
                        VisibleButtonPagesNotify = true;
                        EnableButtonPagesNotify = true;
                    }
                    else
                    {
                        VisibleButtonPagesNotify = false;
                        EnableButtonPagesNotify = false;
                    }
                }
                if (string.IsNullOrEmpty(this.EventLogo))
                {
                    // Default image used when the event supplied no logo.
                    this.EventLogo = "inativo.png";
                }
                if (string.IsNullOrEmpty(EventoColor))
                {
                    EventoColor = "#" + ((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex();
                }

                LoadingValues = false;

            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                // Clearing the flag here keeps the loading indicator from staying on after a
                // failure.
                LoadingValues = false;
            }
        }
        #endregion

        private ICommand executeBackButton;
        public ICommand ExecuteBackButton
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command.
                return executeBackButton ?? (executeBackButton = new Command(async () => await ExecuteBackButtonCommand()));
            }
        }

        /// <summary>
        /// Pops the detail navigation once. IsClosing makes later taps do nothing, and errors are
        /// only logged.
        /// </summary>
        private async Task ExecuteBackButtonCommand()
        {
            try
            {
                var MasterDetail = GetMaster();
                if (MasterDetail != null &&
                    IsClosing &&
                    MasterDetail.Detail.Navigation != null &&
                    MasterDetail.Detail.Navigation.NavigationStack.Count >= 0)
                {
                    IsClosing = false;
                    // With exactly two pages, the root plus this one, the stack pops to the root;
                    // deeper stacks drop only the top page.
                    if (MasterDetail.Detail.Navigation.NavigationStack.Count == 2)
                    {
                        await MasterDetail.Detail.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        await MasterDetail.Detail.Navigation.PopAsync();
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine($"ERRO POP ASYNC DETAIL NOTIFICACOES: {err.Message}");
            }
        }

        private ICommand showNotifyPageCommand;

        /// <summary>
        /// Created lazily and cached like ExecuteBackButton.
        /// </summary>
        public ICommand ShowNotifyPageCommand =>
            showNotifyPageCommand ?? (showNotifyPageCommand = new Command(async () => await ExecuteNotifyPageCommand()));

        /// <summary>
        /// Tap guard. The inactive-event and link paths reset it; the page-navigation and "ACEITAR"
        /// paths leave it set, so later taps on this instance skip the work.
        /// </summary>
        bool isClickButton;
        private async Task ExecuteNotifyPageCommand()
        {
            activeButtonPagesNotify = false;
            LoadingValues = true;
            if (!isClickButton)
            {
                isClickButton = true;
                // page to open in app
                if (NotificationDetail.AbrirPagina.ToUpper().Trim() != "SEM DIRECIONAMENTO" &&
                    NotificationDetail.AbrirPagina.ToUpper().Trim() != "ACEITAR")
                {
                    // A missing event or non-positive code means the notification's event was not
                    // found in the backup. Every target except "CLIQUE AQUI" stops here with a
                    // warning.
                    if (eventoAtual == null || eventoAtual.codigoevento <= 0)
                    {
                        if (NotificationDetail.AbrirPagina.ToUpper().Trim() != "CLIQUE AQUI")
                        {
                            await DisplayAlertApp("Aviso", "Este evento não está mais ativo.", "OK");
                            LoadingValues = false;
                            activeButtonPagesNotify = true;
                            isClickButton = false;
                            return;
                        }
                    }
                    // The Uri constructor throws on a malformed or empty link, and a failed open
                    // is caught and reported. Either way the method returns without switching
                    // events.
                    if (NotificationDetail.urlLink != null && NotificationDetail.AbrirPagina.ToUpper().Trim() == "CLIQUE AQUI")
                    {
                        try
                        {
                            Device.OpenUri(new Uri(NotificationDetail.urlLink));
                        }
                        catch
                        {
                            await DisplayAlertApp("Aviso", "Estamos com dificuldades para acessar o link desta notificação. Tente novamente mais tarde.", "OK");
                        }
                        LoadingValues = false;
                        isClickButton = false;
                        return;
                    }
                    // May switch the app to the notification's event first. A null result means no
                    // events were available, so no page is opened.
                    var master = await ExecuteEventNotify();
                    if (master != null)
                    {
                        MainPage mainPage = master as MainPage;
                        if (mainPage != null)
                        {
                            MenuEvent menuEvent = new MenuEvent();
                            var menuItemList = menuEvent.GetAllItems(eventoAtual);
                            var paginaVM = master.BindingContext;
                            if (menuItemList.Count() > 0)
                            {
                                // Picks the first menu item whose upper-cased Title contains the
                                // upper-cased AbrirPagina; for example "agenda" matches a title
                                // containing "AGENDA". With no match, paginaSelecionada is null
                                // and nothing is pushed.
                                Type paginaSelecionada = menuItemList?.Where(x => x.Title.ToUpper().Contains(NotificationDetail.AbrirPagina.ToUpper()))?.FirstOrDefault()?.PageSelected;

                                if (paginaSelecionada != null)
                                {
                                    if (paginaSelecionada == typeof(AgendaPage))
                                    {
                                        var viewModel = master.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext;
                                        var viewModelBase = viewModel as BaseViewModel;
                                        if (viewModelBase != null)
                                        {
                                            // Each branch pops the detail stack to its root first,
                                            // so the target page lands directly above the root.
                                            // AgendaPage is pushed with an extra argument of 0.
                                            await master.Detail.Navigation.PopToRootAsync();
                                            await viewModelBase.PushAsync<AgendaPage>(paginaSelecionada, master.Detail.Navigation, 0);
                                        }
                                    }
                                    else if (paginaSelecionada == typeof(DetailPage) || paginaSelecionada == typeof(ParticipantesPage)
                                        || paginaSelecionada == typeof(CertificadoPage)
                                        || paginaSelecionada == typeof(InscricaoPage) || paginaSelecionada == typeof(TransparenciaPage)
                                        || paginaSelecionada == typeof(StandsPage) || paginaSelecionada == typeof(EmpresasParceirasPage) || paginaSelecionada == typeof(EnsalamentoPage))
                                    {
                                        var viewModel = master.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext;
                                        var viewModelBase = viewModel as BaseViewModel;
                                        if (viewModelBase != null)
                                        {
                                            await master.Detail.Navigation.PopToRootAsync();
                                            // DetailPage is already the root, so for it popping is
                                            // enough. The other listed pages are pushed with the
                                            // main page's current event.
                                            if (paginaSelecionada != typeof(DetailPage))
                                            {
                                                await viewModelBase.PushAsync<DetailPage>(paginaSelecionada, master.Detail.Navigation, mainPage.EventoAtual);
                                            }
                                        }

                                    }
                                    else if (paginaSelecionada == typeof(ConfiguracoesPage))
                                    {
                                        var viewModel = master.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext;
                                        var viewModelBase = viewModel as BaseViewModel;
                                        if (viewModelBase != null)
                                        {
                                            await master.Detail.Navigation.PopToRootAsync();
                                            Login backUp = serviceBackup.ReadLastBackup<Login>();
                                            Fraterno fraterno = serviceBackup.ReadLastBackup<Fraterno>();
                                            // The settings page receives the master page, the
                                            // stored login and the pontos value of the stored
                                            // Fraterno record.
                                            await viewModelBase.PushAsync<DetailPage>(paginaSelecionada, master.Detail.Navigation, master, backUp, fraterno.pontos);
                                        }

                                    }
                                    else
                                    {
                                        var viewModel = master.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext;
                                        var viewModelBase = viewModel as BaseViewModel;
                                        if (viewModelBase != null)
                                        {
                                            await master.Detail.Navigation.PopToRootAsync();
                                            // Any other menu page is pushed with no extra
                                            // arguments.
                                            await viewModelBase.PushAsync<DetailPage>(paginaSelecionada, master.Detail.Navigation);
                                        }
                                    }
                                }
                            }

                        }
                    }



                }
                else if (NotificationDetail.AbrirPagina.Trim() == "ACEITAR")
                {
                    // Personal data is read before the exchange. Its nomeusuario builds the return
                    // push, and it is handed to ConfigVisitCardViewModel.
                    var UserDetails = serviceBackup.ReadLastBackup<Models.DadosPessoais>();
                    //Invokes confirm
                    var result = await HubService.PostTrocaCartaoAsync(NotificationDetail, UserReceived.Replace(",", "").Trim(), NotificationDetail.usersremove.Replace(",", "").Trim());
                    // Only the first result entry's Value is examined. Text containing "TROCA
                    // EFETUADA" in any case means the exchange was accepted, text containing "?"
                    // is a question put to the user, and anything else is shown as a message. Both
                    // ids had commas stripped before sending, for example "123," becomes "123".
                    if (result.FirstOrDefault().Value.ToUpper().Contains("TROCA EFETUADA"))
                    {
                        // Contacts are reloaded through the MessageService instance so the new
                        // contact appears in the list.
                        await MessageService.GetInstance(null, HubService).LoadContatosAsync();
                        ActiveButtonPagesNotify = false;

                        // Fresh events come from the API, with the backup as the source when the
                        // API returns none.
                        var events = await HubService.GetEventosAsync();
                        if (events == null || events.Count() <= 0)
                        {
                            //Recebendo eventos da lista de backup
                            events = serviceBackup.ReadLastBackup<Eventos>(true);
                        }

                        if (events != null && events.Count() >= 0)
                        {
                            var currentEvent = events.Where(x => x.codigoevento.ToString() == NotificationDetail.CodigoEvento).FirstOrDefault();
                            //Notificação para o usuario do aceite do proprio convite
                            if (currentEvent != null && NotificationDetail.usersremove != null)
                            {
                                // Sends a push back to the users in usersremove with translated
                                // acceptance text. Its title fields carry the event's
                                // codigoconvidado, and AbrirPagina "SEM DIRECIONAMENTO" gives the
                                // recipient no action button.
                                await HubService.PostPushNotification(new NotificacaoModel
                                {
                                    AbrirPagina = "SEM DIRECIONAMENTO",
                                    message = UserDetails.nomeusuario + " " + TranslateString.TranslateText("aceitou seu convite.") + Environment.NewLine + TranslateString.TranslateText("Aproveite esta oportunidade e fortaleça seu network.") + Environment.NewLine
                                    + Environment.NewLine + TranslateString.TranslateText("O app é sua principal ferramenta para a troca de contatos no evento."),
                                    submessagent = UserDetails.nomeusuario + " " + TranslateString.TranslateText("aceitou seu convite!"),
                                    title = currentEvent.codigoconvidado.ToString(),
                                    titulont = currentEvent.codigoconvidado.ToString(),
                                    typeofnotificationnt = "0",
                                    Eventname = currentEvent.nomeevento,
                                    userssends = NotificationDetail.usersremove,
                                    Eventcode = currentEvent.codigoevento.ToString(),
                                });
                            }
                            await DisplayAlertApp("Aviso", "O contato foi aceito e adicionado na sua lista.", "OK");
                            VisibleButtonPagesNotify = false;
                            ActiveRejectNotify = true;
                        }
                    }
                    else if (result.FirstOrDefault().Value.Contains("?"))
                    {
                        // When confirmed, the notification is removed from the server list, the
                        // stack is popped, and the visit-card settings open with the personal
                        // data. This path returns early and skips the final pop.
                        if (await DisplayAlertApp("Aviso", result.FirstOrDefault().Value, "Ok", "Cancelar"))
                        {
                            await HubService.PostRemoveNotificationFromMyList(NotificationDetail.IdMsg.ToString());
                            await Navigation.PopToRootAsync();
                            await this.PushAsync<ConfigVisitCardViewModel>(new object[] { UserDetails });
                            LoadingValues = false;
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlertApp("Aviso", result.FirstOrDefault().Value, "Ok");
                    }

                    // Every other outcome of the exchange ends by returning to the root page.
                    await Navigation.PopToRootAsync();
                }
                // Reached on all paths except the early returns, which clear the flag themselves.
                LoadingValues = false;
            }

        }

        #endregion

    }
}
