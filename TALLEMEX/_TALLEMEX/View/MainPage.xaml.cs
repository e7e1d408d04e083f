/*
 * Hosts the app's master-detail shell: it decides which event is current and which page fills the
 * detail pane, then checks the terms of use and whether the login has expired. Events come from
 * the local backup read in the constructor, or from HubApiService when the backup is empty, and
 * the chosen event is kept in EventoAtual. The master menu's MasterViewModel reads EventoAtual
 * whenever the menu opens or closes. ExecuteCheckEventPage replaces the loading page set in the
 * constructor, and OnAppearing uses isModalNavigation so that check runs only until the flag is
 * set on the first appearance.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Util;
using _TALLEMEX.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Returns null when the binding context is not a MainViewModel; OnAppearing checks for
        /// this before doing anything.
        /// </summary>
        private MainViewModel ViewModel
        {
            get { return (BindingContext as MainViewModel); }
        }

        /// <summary>
        /// Event the rest of the page works with; it starts as an empty Eventos and is replaced,
        /// possibly by null, in ExecuteCheckEventPage before being copied into the master view
        /// model.
        /// </summary>
        public Eventos EventoAtual = new Eventos();

        /// <summary>
        /// Root page of the detail NavigationPage; ExecuteCheckEventPage picks its type from the
        /// state of the current event.
        /// </summary>
        public Page PageDetail;

        public MasterPage PageMaster;

        private ControlBackup Backupsevento = new ControlBackup();

        /// <summary>
        /// Events loaded from the last backup in the constructor; ExecuteCheckEventPage changes
        /// their selection flags and may write the list back.
        /// </summary>
        private IEnumerable<Eventos> eventos = new List<Eventos>();

        /// <summary>
        /// False until the first OnAppearing passes its event check, so later appearances skip
        /// reloading messages and the event page unless something resets it.
        /// </summary>
        public bool isModalNavigation = false;

        private BackupService serviceBackup { get; set; }

        public MainPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.UWP)
                this.MasterBehavior = MasterBehavior.SplitOnLandscape;
               
            // Keeps a MainViewModel already assigned as binding context; any other value becomes
            // null, which makes ViewModel null and OnAppearing do nothing.
            BindingContext = ViewModel;
            // Placeholder detail shown until ExecuteCheckEventPage installs the real one.
            Detail = new InitAppLoadingPage() { Title = "4Netowrk" };
            Master = new Page() { Title = "Master" };
            
            PageMaster = new MasterPage();
            // The menu view model receives the navigation of this placeholder detail page, not of
            // the NavigationPage created later.
            PageMaster.BindingContext = new MasterViewModel(Detail.Navigation, this, PageMaster.listViewMenu);

            Master = PageMaster;

            serviceBackup = new BackupService();
            // Read once here; if the backup holds events, ExecuteCheckEventPage uses them instead
            // of calling the API.
            eventos = serviceBackup.ReadLastBackup<Eventos>(true);
            isModalNavigation = false;

            var masterPageBinding = PageMaster.BindingContext as MasterViewModel;
            // Each time the menu is shown or hidden, the master view model gets the current event.
            // The menu is rebuilt only for a non-null event, and the logo is replaced only when
            // the event has one, so otherwise the previous logo stays.
            this.IsPresentedChanged += (sender, e) =>
                {
                    masterPageBinding.EventoAtual = EventoAtual;
                    if (EventoAtual != null)
                    {
                        masterPageBinding.ShowMenu(EventoAtual);
                    }
                    if (EventoAtual != null && !string.IsNullOrEmpty(EventoAtual.logotipo))
                    {
                        PageMaster.LogoAtual.Source = string.Empty;
                        PageMaster.LogoAtual.Source = EventoAtual.logotipo;
                    }
                };
        }
        /// <summary>
        /// Forces logout when the stored login date is more than 15 days before today, comparing
        /// dates only. Example: on the 20th, a login from the 4th has expired and one from the 5th
        /// has not. Before logging out it removes the push registration from the hub and
        /// disconnects and clears the message service.
        /// </summary>
        public async Task ExecuteLoginCheck()
        {
            var login = serviceBackup.ReadLastBackup<Login>();
            if (login.datalogin.Date < DateTime.Now.AddDays(-15).Date)
            {
                await DisplayAlert("Aviso", "O seu login expirou, é preciso refazer o login.", "Ok");

                var pushRegistration = serviceBackup.ReadLastBackup<PushModel>();
                if (pushRegistration != null)
                {
                    HubApiService hub = new HubApiService();
                    await hub.RemoveUserNotificationBaseAsync(pushRegistration.TokenPush, login.codigousuario.ToString());
                };

                var messageService = MessageService.GetInstance(login);
                if (messageService != null)
                {
                    await messageService.Disconnect();
                    messageService.ClearInstance();
                }

                try
                {
                    // Logout itself is left to whoever subscribes to this message; an exception
                    // here is only written to the console.
                    MessagingCenter.Send(this, "userLogout");
                }
                catch (Exception exc)
                {
                    Console.WriteLine("ËRRO POPPOPUP OK =>" + exc.Message);
                }
            }
        }

        /// <summary>
        /// Chooses the current event and the detail page. A logged-in user without an accepted
        /// contact record is sent to the visit card page first. Otherwise events come from the
        /// backup, or from the API when the backup is empty, and the selected event decides the
        /// page and the bar color.
        /// </summary>
        public async Task ExecuteCheckEventPage()
        {
            var hub = new HubApiService();
            var login = this.serviceBackup.ReadLastBackup<Login>();
            var presenca = this.serviceBackup.ReadLastBackup<AcceptContactUser>();

            // The cached record is refreshed from the hub only when it has no user but someone is
            // logged in.
            if (presenca.codigousuario == 0 && login.codigousuario != 0)
            {
                presenca = await hub.GetAcceptContactUserAsync();
            }

            // Still no accepted record: the event chooser becomes the detail root and the visit
            // card page is pushed over it without animation, with the menu hidden and its swipe
            // gesture disabled.
            if (presenca.codigousuario == 0 && login.codigousuario != 0)
            {
                Page page = new Page();


                // The visit card view model shares the main view model's hub service.
                page = new CustomVisitCardPage() { BindingContext = new CustomVisitCardViewModel() { LoadingValues = true,
                                                   HubService = ViewModel.HubService } };

                NavigationPage.SetBackButtonTitle(this, "");
                NavigationPage.SetHasBackButton(this, false);
                this.IsPresented = false;
                this.IsGestureEnabled = false;
                PageDetail = new TrocarEventosPage() { BindingContext = new TrocarEventosViewModel() { LoadingValues = true } };
                this.Detail = new NavigationPage(PageDetail) { BarBackgroundColor = (Color)Application.Current.Resources["GrayBarCollorDefault"] };

                await this.Detail.Navigation.PushAsync(page, false);

            }
            else
            {
                if (eventos != null && eventos.Any())
                {
                    // Starts from the event the backup already marks as current, which may be
                    // null.
                    EventoAtual = eventos.Where(x => x.eventoatual == true).FirstOrDefault();
                    // Grouped as (no page switch and no notification) or first login; only then is
                    // the current event recomputed from the dates.
                    if (!ViewModel.TrocaPage && !ViewModel.IsNotification || ViewModel.IsLoginFirstAcess)
                    {
                        var eventoemvigor = false;
                        foreach (var evento in eventos.OrderBy(x => x.DataInicio))
                        {
                            var dataValida = evento.DataInicio;
                            // Events whose start date is the default DateTime become MinValue here
                            // and are skipped by the next check.
                            dataValida = dataValida.Year > 1 ? dataValida.AddYears(-1) : DateTime.MinValue;
                            if (dataValida > DateTime.MinValue)
                            {
                                // The window is an event that starts within the next 30 days, or
                                // has already started, and has not ended. Example: on the 10th, an
                                // event running from the 25th to the 27th qualifies, while one
                                // that ended on the 9th does not. Because the loop runs by start
                                // date and breaks on the first match, the earliest qualifying
                                // event wins.
                                if (evento.DataInicio.Date <= DateTime.Now.Date.AddDays(30) && evento.DataTermino.Date >= DateTime.Now.Date)
                                {
                                    eventoemvigor = true;
                                    evento.eventoatual = true;
                                    EventoAtual = evento;

                                    // Clears the flags on every other event so only one is marked
                                    // current.
                                    foreach (var eventoGrd in eventos)
                                    {
                                        if (eventoGrd != evento)
                                        {
                                            eventoGrd.IsCurrentEvent = false;
                                            eventoGrd.eventoatual = false;
                                        }

                                    }
                                    break;
                                }
                            }
                        }

                        // Only a newly chosen event rebinds the hub service to that event and
                        // rewrites the backup.
                        if (eventoemvigor)
                        {
                            hub = new HubApiService(EventoAtual);
                            ViewModel.HubServiceMain = hub;
                            serviceBackup.WriteLastBackup<Eventos>(eventos);
                        }
                    }

                    // When the page opens from a notification, the event whose name matches
                    // NotifyNew.Evento becomes current. If none matches, EventoAtual keeps its
                    // previous value, but the hub is still rebound and the list saved.
                    if (ViewModel.NotifyNew != null && ViewModel.IsNotification)
                    {
                        foreach (var item in eventos)
                        {
                            if (ViewModel.NotifyNew.Evento == item.nomeevento)
                            {
                                foreach (var evento in eventos)
                                {
                                    if (evento != item)
                                    {
                                        evento.IsCurrentEvent = false;
                                        evento.eventoatual = false;
                                    }
                                }

                                item.eventoatual = true;
                                EventoAtual = item;
                                break;
                            }
                        }
                        hub = new HubApiService(EventoAtual);
                        ViewModel.HubServiceMain = hub;
                        serviceBackup.WriteLastBackup<Eventos>(eventos);
                    }

                    // An event not flagged current opens the event chooser. A current but inactive
                    // event opens the information page, and an active one opens the event's detail
                    // page.
                    if (EventoAtual != null)
                    {
                        if (!EventoAtual.eventoatual)
                        {
                            PageDetail = new TrocarEventosPage() { BindingContext = new TrocarEventosViewModel() { LoadingValues = true } };
                        }
                        else if (!EventoAtual.eventoAtivo)
                        {
                            PageDetail = new InformacoesPage() { BindingContext = new InformacoesViewModel(EventoAtual) { LoadingValues = true } };
                        }
                        else
                        {
                            PageDetail = new DetailPage() { BindingContext = new DetailViewModel(EventoAtual) { LoadingValues = true } };
                        }

                        // Events without a title color get the default gray as a '#'-prefixed hex,
                        // so Color.FromHex below always receives a value.
                        if (string.IsNullOrEmpty(EventoAtual.cortitulos))
                        {
                            EventoAtual.cortitulos = "#" + ((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex();
                        }

                        // Passing the event now makes the menu show it the next time it opens.
                        var masterPageBinding = PageMaster.BindingContext as MasterViewModel;
                        if (EventoAtual != null)
                        {
                            masterPageBinding.EventoAtual = EventoAtual;
                        }
                        this.Detail = new NavigationPage(PageDetail) { BarBackgroundColor = Xamarin.Forms.Color.FromHex(EventoAtual.cortitulos), Title = "4Network" }; 

                    }
                    else
                    {
                        // No current event: with cached events available, the user is sent to
                        // choose one.
                        if (eventos != null)
                        {
                            PageDetail = new TrocarEventosPage() { BindingContext = new TrocarEventosViewModel() { LoadingValues = true } };
                        }
                        else
                        {
                            PageDetail = new InformacoesPage() { BindingContext = new InformacoesViewModel(EventoAtual) { LoadingValues = true } };
                        }
                        this.Detail = new NavigationPage(PageDetail) { BarBackgroundColor = (Color)Application.Current.Resources["GrayBarCollorDefault"], Title = "4Network" };

                    }
                }
                else
                {
                    // No cached events, so the list is fetched from the hub API.
                    var eventoResult = await hub.GetEventosAsync();
                    var eventoemvigor = false;
                    if (eventoResult != null && eventoResult.Count() > 0)
                    {

                        foreach (var evento in eventoResult)
                        {
                            // Unlike the cached path, this loop has no break: each qualifying
                            // event clears the others' flags, so the last qualifying one in API
                            // order ends as current. Example: if A and B are both in the window
                            // and A is listed first, B stays current.
                            if (evento.DataInicio.AddDays(-30) <= DateTime.Now.Date && evento.DataTermino.Date >= DateTime.Now.Date)
                            {
                                eventoemvigor = true;
                                evento.eventoatual = true;
                                EventoAtual = evento;

                                foreach (var eventoGrd in eventoResult.OrderByDescending(x => x.DataInicio))
                                {
                                    if (eventoGrd != evento)
                                    {
                                        eventoGrd.IsCurrentEvent = false;
                                        eventoGrd.eventoatual = false;
                                    }
                                }
                            }
                        }
                    }

                    // The fetched list is saved only when an event qualifies, so with none in the
                    // window the API is asked again on the next check.
                    if (eventoemvigor)
                    {
                        hub = new HubApiService(EventoAtual);
                        ViewModel.HubServiceMain = hub;
                        serviceBackup.WriteLastBackup<Eventos>(eventoResult);
                    }

                    if (EventoAtual != null)
                    {
                        if (!EventoAtual.eventoatual)
                        {
                            PageDetail = new TrocarEventosPage() { BindingContext = new TrocarEventosViewModel() { LoadingValues = true } };
                        }
                        else if (!EventoAtual.eventoAtivo)
                        {
                            PageDetail = new InformacoesPage() { BindingContext = new InformacoesViewModel(EventoAtual) { LoadingValues = true } };
                        }
                        else
                        {
                            PageDetail = new DetailPage() { BindingContext = new DetailViewModel(EventoAtual) { LoadingValues = true } };
                        }

                        if (EventoAtual != null)
                        {
                            if (string.IsNullOrEmpty(EventoAtual.cortitulos))
                            { 
                                EventoAtual.cortitulos = "#" + ((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex();
                            }
                        }
                           

                        var masterPageBinding = PageMaster.BindingContext as MasterViewModel;
                        if (EventoAtual != null)
                        {
                            masterPageBinding.EventoAtual = EventoAtual;
                        }   

                        this.Detail = new NavigationPage(PageDetail) { BarBackgroundColor = Xamarin.Forms.Color.FromHex(EventoAtual.cortitulos), Title = "4Network" };

                    }
                    else if(eventoResult != null && eventoResult.Count() > 0)
                    {
                        PageDetail = new TrocarEventosPage() { BindingContext = new TrocarEventosViewModel() { LoadingValues = true } };
                        this.Detail = new NavigationPage(PageDetail) { BarBackgroundColor = (Color)Application.Current.Resources["GrayBarCollorDefault"], Title = "4Network" };

                    }
                    else
                    {
                        PageDetail = new InformacoesPage() { BindingContext = new InformacoesViewModel(EventoAtual) { LoadingValues = true } };
                        var masterPageBinding = PageMaster.BindingContext as MasterViewModel;
                        if (EventoAtual != null)
                        {
                            masterPageBinding.EventoAtual = EventoAtual;
                        }
                        this.Detail = new NavigationPage(PageDetail) { BarBackgroundColor = (Color)Application.Current.Resources["GrayBarCollorDefault"], Title = "4Network" };
                    }

                }
            }
          
        }

        /// <summary>
        /// Runs each time the page appears. The messages and event check run only while
        /// isModalNavigation is false. View model loading, the bar color, the terms check and the
        /// login check run on every appearance.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (ViewModel != null)
            {
                ViewModel.Navigation = Navigation;
                if (!isModalNavigation)
                {
                    await ViewModel.GetMessages();

                    await ExecuteCheckEventPage();
                }

                await ViewModel.LoadAsync();

                // Reapplies the event's title color to the detail bar, falling back to the default
                // gray.
                if (Detail != null)
                {
                    if (Detail is NavigationPage page)
                    {
                        if (EventoAtual != null && !string.IsNullOrEmpty(EventoAtual.cortitulos))
                        {
                            page.BarBackgroundColor = Xamarin.Forms.Color.FromHex(EventoAtual.cortitulos);
                        }
                        else
                        {
                            page.BarBackgroundColor = (Color)Application.Current.Resources["GrayBarCollorDefault"];
                        }
                    }
                }

                UserTermAppModel use = new UserTermAppModel();
                // Set here, after the event check, so any later appearance skips messages and the
                // event page.
                isModalNavigation = true;
                // When online, the terms record is fetched and cached; when offline, the cached
                // record is used.
                if (await ViewModel.ConnectionsService.VerifyConnect())
                {
                    use = await ViewModel.HubService.GetOptinUserTermAppAsync();
                    serviceBackup.WriteLastBackup<UserTermAppModel>(use);
                }
                else
                {
                    use = serviceBackup.ReadLastBackup<UserTermAppModel>();
                }

                // A missing record, or one without a positive id, is treated as terms not yet
                // accepted, so the terms popup is shown.
                if (use == null || !(use.id > 0))
                {
                    await this.ViewModel.Navigation.PushPopupAsync(new PopupUseTermAppPage() { BindingContext = new PopupUseTermAppViewModel() });
                }

                //Verifica se o login é valido por 15 dias 
                await ExecuteLoginCheck();
            }
        }
    }
}
