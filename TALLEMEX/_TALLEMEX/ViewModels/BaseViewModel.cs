/*
 * Provides the shared view-model base that every screen inherits. Bindable properties raise change
 * notifications through SetProperty. A page is built for a view model by naming convention and
 * pushed onto the right navigation stack, and stacks are trimmed so repeated menu choices do not
 * pile up screens. Navigation first asks GetMaster for a MasterDetailPage on top of the main
 * page's stack: when one exists, pushes go to its Detail navigation, otherwise to the main page's
 * own navigation. The constructor adopts the hub service held by the root page's MainViewModel, so
 * view models created after it share one connection and current event. GetMessages combines that
 * hub with the connection check and the backup service to build the notification list, and
 * ConnectSignalr starts the message service once a logged-in user is known.
 */
using _TALLEMEX.Abstractions;
using _TALLEMEX.Helpers;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Util;
using _TALLEMEX.View;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    //ViewModel base, intera com todas as outras viewmodel
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region PROPERTIES E ATRIBUTOS GLOBAIS
        //Nó de conexão que verifica internet
        public ControlConnect ConnectionsService;

        //Tab selecinado
        private string iconTab;
        /// <summary>
        /// Like every bindable property here, the setter goes through SetProperty, so assigning a
        /// value equal to the current one raises no PropertyChanged event.
        /// </summary>
        public string IconTab
        {
            get => iconTab;
            set => this.SetProperty(ref iconTab, value);
        }

        //logo do evento atual
        private string eventLogo;
        public string EventLogo
        {
            get => eventLogo;
            set => this.SetProperty(ref eventLogo, value);
        }


        //navegação tela anterior
        public INavigation Navigation { get; set; }

        //codigo do ussuario logado
        private int userID;
        public int UserID
        {
            get => userID;
            set => this.SetProperty(ref userID, value);
        }

        //codigo do evento atual
        private int eventCode;
        public int EventCode
        {
            get => eventCode;
            set => this.SetProperty(ref eventCode, value);
        }

        // Cor do evento atual
        private string _eventColor;
        /// <summary>
        /// Holds a hex colour string that GetMessages fills from the current event's cortitulos, or
        /// from the GrayBarCollorDefault resource prefixed with '#' when the event has no colour.
        /// </summary>
        public string EventColor
        {
            get => _eventColor;
            set => SetProperty(ref _eventColor, value);
        }

        //Atributos usados no menu master
        private string pontos;

        public string Pontos
        {
            get => pontos;
            set
            {
                this.SetProperty(ref pontos, value);
            }
        }
        private string nome;
        public string Nome
        {
            get => nome;
            set
            {
                this.SetProperty(ref nome, value);
            }
        }
        //Atributo que detalha qual tela do master será usada, dependendo do flag
        private string title;
        public string Title
        {
            get => title;
            set
            {
                this.SetProperty(ref title, value);
            }
        }

        //Comandos pra pull to refresh de todas as listas do app.
        public Command RefreshCommandPush { get; }
        public Command MensagemPageCommand { get; }
        public Command NotificacaoPageCommand { get; }

        private bool loadingValues;
        /// <summary>
        /// Set to true for the whole of ExecuteRefreshCommand, so a pull-to-refresh list bound to
        /// it shows its spinner while the derived LoadAsync runs.
        /// </summary>
        public bool LoadingValues
        {
            get => loadingValues;
            set
            {
                this.SetProperty(ref loadingValues, value);
            }
        }

        /// <summary>
        /// interface do singslR do serviço
        /// </summary>
        public IHubApiService HubService { get; set; }

        /// <summary>
        /// Evento atual obtido ao executar o login
        /// </summary>
        public Eventos EventoAtual { get; set; }

        //Serviço de backup
        public BackupService serviceBackup { get; }

        /// <summary>
        /// Atributo usado para gravar mensagens offLine e sincronizar depois
        /// </summary>
        public MessageService messageService;

        int selectIndexDatePicker;
        public int SelectIndexDatePicker
        {
            get => selectIndexDatePicker;
            set
            {
                this.SetProperty(ref selectIndexDatePicker, value);
            }
        }

        double relativeListNotification;
        /// <summary>
        /// Copied onto every notification item inside GetMessages, so it must be set before that
        /// call for the items to receive the value.
        /// </summary>
        public double RelativeListNotification
        {
            get => relativeListNotification;
            set
            {
                this.SetProperty(ref relativeListNotification, value);
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                this.SetProperty(ref _isBusy, value);
            }
        }

        /// <summary>
        /// A plain field, not a property, so changing it raises no PropertyChanged; the three
        /// commands read it in their can-execute checks, and the two page commands set it false
        /// while their navigation runs.
        /// </summary>
        public bool IsEnabled = true;

        /// <summary>
        /// serviço pra tradução do texto dinamico digitado no texto
        /// </summary>
        public TranslateExtension TranslateString { get; }

        #endregion
        #region CONSTRUTOR
        /// <summary>
        /// Creates the services this instance owns. If a main page already exists, the new
        /// HubApiService is replaced by the one held by the MainViewModel bound to the root page,
        /// and EventoAtual is read from whichever hub service was kept.
        /// </summary>
        public BaseViewModel()
        {
            //instancia do singleton dos services

            TranslateString = new TranslateExtension();

            //opetcode pra refresh das listas
            RefreshCommandPush = new Command(async () => await ExecuteRefreshCommand(),()=> IsEnabled);
            MensagemPageCommand = new Command(async () => await ExecuteMensagemPage(),()=> IsEnabled);
            // Same rule as the other two commands: it can execute exactly when IsEnabled is true.
            NotificacaoPageCommand = new Command(async () => await ExecuteNotificacaoPage(),()=> {

                if (!IsEnabled)
                    return false;
                return true;
            });

            // GetMessages uses this connection check to choose between the hub and the stored
            // backup.
            ConnectionsService = new ControlConnect();
            serviceBackup = new BackupService();

            HubService = new HubApiService();

            // Before the app has a main page, HubService stays the freshly created instance and
            // EventoAtual stays null.
            if (Application.Current.MainPage != null)
            {
                var Nav = Application.Current.MainPage.Navigation;
                if (Nav.NavigationStack.Count() > 0)
                {
                    // The first stack entry is the root page; the cast yields null when it is
                    // bound to any other view model, and then the fresh hub service is kept.
                    var mainView = Nav.NavigationStack.First().BindingContext as MainViewModel;

                    if (mainView != null)
                    {
                        HubService = mainView.HubServiceMain;
                    }
                }

                EventoAtual = HubService.EventoAtual();
            }
        }
        #endregion

        #region Execute Commands
        /// <summary>
        /// If the top of the main stack is the MainPage and its detail is showing the notification
        /// screen, the detail stack is popped to its root without animation first, so the message
        /// screen is not laid on top of notifications. PushAsync then builds MensagemContatoPage by
        /// convention, and IsEnabled is restored afterwards.
        /// </summary>
        async Task ExecuteMensagemPage()
        {
            IsEnabled = false;
            RefreshCanExecute();
            
            var PrincipalPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() as MainPage;
            if (PrincipalPage != null)
            {
                if (PrincipalPage.Detail.Navigation.NavigationStack.LastOrDefault() is NotificacaoPage)
                    await PrincipalPage.Detail.Navigation.PopToRootAsync(false);
            }

            await PushAsync<MensagemContatoViewModel>();
            IsEnabled = true;
            RefreshCanExecute();

        }

        /// <summary>
        /// Mirror of the message command: it leaves the contact-message screen by popping to root,
        /// then pushes NotificacaoPage bound to a new NotificacaoViewModel.
        /// </summary>
        async Task ExecuteNotificacaoPage()
        {

            IsEnabled = false;
            RefreshCanExecute();
            var PrincipalPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() as MainPage;
            if (PrincipalPage != null)
            {
                if (PrincipalPage.Detail.Navigation.NavigationStack.LastOrDefault() is MensagemContatoPage)
                    await PrincipalPage.Detail.Navigation.PopToRootAsync(false);
            }

            await PushAsync<NotificacaoViewModel>();
            IsEnabled = true;
            RefreshCanExecute();
        }

        private void RefreshCanExecute()
        {
            RefreshCommandPush.ChangeCanExecute();
            MensagemPageCommand.ChangeCanExecute();
            NotificacaoPageCommand.ChangeCanExecute();
        }


        #endregion

        #region NOTIFY PROPERTY CHANGES

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name when no argument is
        /// given.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Compares with the type's default equality comparer. When the values are equal it stores
        /// nothing, notifies nothing and returns false. Otherwise it stores the value, raises
        /// PropertyChanged for the caller's property name and returns true.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        #region Stack Page Methods

        /// <summary>
        /// Método utilizado pra criar novas instancias das telas e associa-las as viewmodels correpondentes.
        /// </summary>
        /// <typeparam name="TViewModel">ViewModel da tela que esta sendo aberta. Precisa esta na namespace ViewModels</typeparam>
        public virtual Task LoadAsync() => Task.FromResult(0);
        /// <summary>
        /// Builds the page from the view model's name, binds the two and pushes the page. Derived
        /// view models override LoadAsync to reload their data. When the page is a duplicate of the
        /// current top page, that page's LoadAsync is called instead of pushing, and the newly
        /// built page and view model are dropped.
        /// </summary>
        public async Task PushAsync<TViewModel>(params object[] args) where TViewModel : BaseViewModel
        {
            var viewModelType = typeof(TViewModel);
            var name = viewModelType.Name;

            // Cuts the 9-character ViewModel suffix and appends Page; for example,
            // NotificacaoViewModel gives _TALLEMEX.View.NotificacaoPage. Type.GetType with a name
            // that has no assembly only searches the calling assembly and the core library, so the
            // page must live in this assembly.
            Type type = Type.GetType("_TALLEMEX.View." + name.Substring(0, name.Length - "ViewModel".Length) + "Page");

            Page page = Activator.CreateInstance(type) as Page;
            // Activator picks the constructor whose parameters match args, so the caller must pass
            // exactly the arguments the view model's constructor expects.
            object viewModel = Activator.CreateInstance(viewModelType, args);

            if (page != null)
            {
                page.BindingContext = viewModel;
            }

            var masterPage = GetMaster();
            // Stays true unless a message page is removed below; after such a removal, the later
            // push onto the master's own stack is made without animation.
            bool animated = true;

            /*Bloco que destroi a page anterior da qual foi chamada qd não é a de conversa com suporte, evitando qualquer tipo de infinitos memory leaks*/
            if (masterPage != null)
            {
                if (masterPage != null && masterPage.Detail.Navigation.NavigationStack.Count > 0)
                {
                    // The stack is copied first because RemovePage changes NavigationStack while
                    // the loop runs. Every page whose type name contains MENSAGEMPAGE, in any
                    // case, is removed.
                    var pgs = masterPage.Detail.Navigation.NavigationStack.ToList();
                    foreach (var p in pgs)
                    {
                        if (p.GetType().Name.ToUpper().Contains("MENSAGEMPAGE"))
                        {
                            masterPage.Detail.Navigation.RemovePage(p);
                            animated = false;
                        }
                    }
                }
            }
            /*fim do bloco*/

            if (masterPage != null)
            {
                // Notification detail screens go straight onto the detail stack with animation,
                // skipping both the duplicate check and ClearStack, so several of them can stack
                // up.
                if (page.GetType().Name.ToString().ToUpper().Contains("NOTIFICACOESDETAIL"))
                {
                    await masterPage.Detail.Navigation.PushAsync(page);
                    return;
                }

                // Type.ToString gives the full name, so any type whose namespace or name contains
                // MainPage or LoginPage skips this branch and is pushed onto the master's own
                // stack further down.
                if (!page.GetType().ToString().Contains("MainPage") && !page.GetType().ToString().Contains("LoginPage"))
                {
                    // If the detail's top page already has the same type name, its view model
                    // reloads through LoadAsync and the flyout is closed except on UWP; nothing
                    // new is pushed.
                    if (page.GetType().Name == masterPage.Detail.Navigation.NavigationStack.LastOrDefault().GetType().Name)
                    {
                        BaseViewModel baseView = masterPage.Detail.Navigation.NavigationStack.LastOrDefault().BindingContext as BaseViewModel;
                        if (baseView != null)
                        {
                            await baseView.LoadAsync();

                            if (Device.RuntimePlatform != Device.UWP)
                                masterPage.IsPresented = false;
                        }
                        return;
                    }

                    // ClearStack trims the detail stack first, so the new page is pushed without
                    // animation onto a stack that holds no other page of its type.
                    await ClearStack(page, masterPage.Detail.Navigation);

                    await masterPage.Detail.Navigation.PushAsync(page, false);
                    return;
                }

                var masterp = masterPage.Detail as NavigationPage;
                if (masterp != null)
                {
                    // The bar colour of the detail NavigationPage is set only when the root page's
                    // MainViewModel reports IsLoginFirstAcess: the event's cortitulos hex when
                    // present, otherwise the GrayBarCollorDefault resource.
                    if ((masterPage.Navigation.NavigationStack.FirstOrDefault().BindingContext as MainViewModel).IsLoginFirstAcess)
                    {
                        if (EventoAtual != null && !string.IsNullOrEmpty(EventoAtual.cortitulos))
                        {
                            masterp.BarBackgroundColor = Color.FromHex(EventoAtual.cortitulos);

                        }
                        else
                        {
                            masterp.BarBackgroundColor = (Color)Application.Current.Resources["GrayBarCollorDefault"];

                        }
                    }

                }

                // Pushes onto the master page's own stack and then runs ClearMain over that stack,
                // which removes pages as described at that method.
                await masterPage.Navigation.PushAsync(page, animated);
                ClearMain(page, masterPage.Navigation);
                return;
            }

            // Without a master page, the main stack is cleared only when it holds more than one
            // page. The same duplicate rule then applies against its top page before a plain push
            // without animation.
            if (Application.Current.MainPage.Navigation.NavigationStack.Count() > 1)
            {
                await ClearStack(page, Application.Current.MainPage.Navigation);
            }

            if (Application.Current.MainPage.Navigation.NavigationStack.Count() > 0 && page.GetType().Name == Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault().GetType().Name)
            {
                BaseViewModel baseView = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault().BindingContext as BaseViewModel;
                if (baseView != null)
                {
                    await baseView.LoadAsync();
                }
                return;
            }

            await Application.Current.MainPage.Navigation.PushAsync(page, false);

        }
        /// <summary>
        /// Uses the same naming convention but acts on the given nav and never looks for a master.
        /// Any page whose name contains NOTIFICAC is pushed with animation and without clearing, a
        /// wider match than the NOTIFICACOESDETAIL check in the first overload.
        /// </summary>
        public async Task PushAsync<TViewModel>(INavigation nav, params object[] args) where TViewModel : BaseViewModel
        {

            var viewModelType = typeof(TViewModel);
            var name = viewModelType.Name;

            Type type = Type.GetType("_TALLEMEX.View." + name.Substring(0, name.Length - "ViewModel".Length) + "Page");

            Page page = Activator.CreateInstance(type) as Page;
            object viewModel = Activator.CreateInstance(viewModelType, args);

            if (page != null)
            {
                page.BindingContext = viewModel;
            }

            if (page.GetType().Name.ToString().ToUpper().Contains("NOTIFICAC"))
            {
                await nav.PushAsync(page);
                return;
            }

            if (page.GetType().Name == nav.NavigationStack.LastOrDefault().GetType().Name)
            {
                BaseViewModel baseView = nav.NavigationStack.LastOrDefault().BindingContext as BaseViewModel;
                if (baseView != null)
                {
                    await baseView.LoadAsync();
                }
                return;
            }

            await ClearStack(page, nav);

            await nav.PushAsync(page, false);

        }
        /// <summary>
        /// Works the other way round: t names the page, and the view model name is formed by
        /// cutting the 4-character Page suffix and adding ViewModel in _TALLEMEX.ViewModels; for
        /// example, NotificacaoPage gives _TALLEMEX.ViewModels.NotificacaoViewModel. The page type
        /// comes from t, not from the generic argument, and the binding is set only when the
        /// created object is a BaseViewModel.
        /// </summary>
        public async Task PushAsync<TViewModel>(Type t, params object[] args) where TViewModel : Page
        {

            var name = t.Name;
            Type type = Type.GetType("_TALLEMEX.ViewModels." + name.Substring(0, name.Length - "Page".Length) + "ViewModel");


            Page page = Activator.CreateInstance(t) as Page;
            var masterPage = GetMaster();
            object viewModel = Activator.CreateInstance(type, args);

            if (viewModel as BaseViewModel != null)
            {
                page.BindingContext = viewModel;
            }

            //a partir daqui ja distindue master para istal


            if (masterPage != null)
            {
                // Here notification pages are pushed onto this view model's own Navigation
                // property, not onto the detail stack, so Navigation must have been assigned
                // before this call.
                if (t.Name.ToString().ToUpper().Contains("NOTIFICAC"))
                {
                    await Navigation.PushAsync(page);
                    return;
                }

                if (page.GetType().Name == masterPage.Detail.Navigation.NavigationStack.LastOrDefault().GetType().Name)
                {
                    BaseViewModel baseView = masterPage.Detail.Navigation.NavigationStack.LastOrDefault().BindingContext as BaseViewModel;
                    if (baseView != null)
                    {
                        await baseView.LoadAsync();
                    }
                    return;

                }
                // Pages whose name contains DETAILPAGE are pushed without clearing, so a detail
                // can sit above its list; every other page goes through ClearStack first.
                if (!page.GetType().Name.ToUpper().ToString().Contains("DETAILPAGE"))
                    await ClearStack(page, masterPage.Detail.Navigation);

                await masterPage.Detail.Navigation.PushAsync(page, false);
                return;
            }

            // Without a master page, the page is always shown modally on the main page.
            await Application.Current.MainPage.Navigation.PushModalAsync(page);

        }
        /// <summary>
        /// Like the overload above but acts on the given nav, and the final push is animated. After
        /// whichever of the three branches runs, a page whose name contains DETAILPAGE also
        /// triggers ClearMain on nav.
        /// </summary>
        public async Task PushAsync<TViewModel>(Type t, INavigation nav, params object[] args) where TViewModel : Page
        {

            var name = t.Name;
            Type type = Type.GetType("_TALLEMEX.ViewModels." + name.Substring(0, name.Length - "Page".Length) + "ViewModel");


            Page page = Activator.CreateInstance(t) as Page;
            object viewModel = Activator.CreateInstance(type, args);

            if (viewModel as BaseViewModel != null)
            {
                page.BindingContext = viewModel;
            }

            //a partir daqui ja distindue master para istal

            if (GetMaster() != null)
            {
                if (t.Name.ToString().ToUpper().Contains("NOTIFICAC"))
                {
                    await nav.PushAsync(page);
                }
                else if (page.GetType().Name == nav.NavigationStack.LastOrDefault().GetType().Name)
                {
                    BaseViewModel baseView = nav.NavigationStack.LastOrDefault().BindingContext as BaseViewModel;
                    if (baseView != null)
                    {
                        await baseView.LoadAsync();
                    }
                }
                else
                {
                    await ClearStack(page, nav);

                    await nav.PushAsync(page);
                }

                if (page.GetType().Name.ToUpper().ToString().Contains("DETAILPAGE"))
                {
                    ClearMain(page, nav);
                }
                return;
            }

            await Application.Current.MainPage.Navigation.PushModalAsync(page);


        }
        /// <summary>
        /// Builds and binds the page by the same convention. With a master, isModalNavigation is
        /// set on it as a MainPage before the modal push onto the detail navigation; without a
        /// master, the modal goes onto the main page.
        /// </summary>
        public async Task PushAsyncModal<TViewModel>(params object[] args) where TViewModel : BaseViewModel
        {
            var viewModelType = typeof(TViewModel);
            var name = viewModelType.Name;

            Type type = Type.GetType("_TALLEMEX.View." + name.Substring(0, name.Length - "ViewModel".Length) + "Page");

            Page page = Activator.CreateInstance(type) as Page;
            object viewModel = Activator.CreateInstance(viewModelType, args);

            if (page != null)
            {
                page.BindingContext = viewModel;
            }

            var masterPage = GetMaster();
            if (masterPage != null)
            {
                (masterPage as MainPage).isModalNavigation = true;
                await masterPage.Detail.Navigation.PushModalAsync(page);
                return;
            }

            await Application.Current.MainPage.Navigation.PushModalAsync(page);

        }

        //Método que retorna uma lista com as notificações
        public async Task<ObservableCollection<NotificationsModel>> GetMessages()
        {
            ObservableCollection<NotificationsModel> ListNoti = new ObservableCollection<NotificationsModel>();
            ListNoti.Clear();

            // Online, the hub is asked for the user's messages. Offline, the stored backup is
            // returned as it is; the online branch writes it at its end, so it already holds a
            // sorted list with status icons or the placeholder.
            if (await ConnectionsService.VerifyConnect())
            {
                IEnumerable<NotificationsModel> not = await HubService.GetMyMessagesAsync();

                //Responsável por remover itens da lista de notificações, ao mover para direita os itens sumem e a lista desce
                ObservableCollection<NotificationsModel> listNotExclude = new ObservableCollection<NotificationsModel>();

                if (not != null)
                {
                    // A non-null hub result is saved at once and overwritten by the finished list
                    // at the end of this branch. A null result falls back to reading the last
                    // backup.
                    serviceBackup.WriteLastBackup(not, "");
                    foreach (var msg in not)
                    {
                        listNotExclude.Add(msg);
                    }
                }
                else
                {
                    foreach (var msg in serviceBackup.ReadLastBackup<NotificationsModel>(true, ""))
                        listNotExclude.Add(msg);
                }

                if (EventoAtual != null && !string.IsNullOrEmpty(EventoAtual.cortitulos))
                {
                    EventColor = EventoAtual.cortitulos;

                }
                else
                {
                    // Without an event colour, the default gray resource is turned into a hex
                    // string and prefixed with '#' to fill EventColor.
                    EventColor = @"#" + ((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex();


                }


                if (listNotExclude != null && listNotExclude.Count() > 0)
                {
                    // Items are added newest first by IdMsg; for example, ids 3, 7, 5 come out as
                    // 7, 5, 3. VerificaAbertura true gets the unread icon, false the read one.
                    foreach (var item in listNotExclude.OrderByDescending(x => x.IdMsg))
                    {
                        item.RelativeListNotification = RelativeListNotification;

                        if (item.VerificaAbertura)
                            item.MSGStatus = "msg_naolida.png";
                        else
                            item.MSGStatus = "msg_lida.png";

                        ListNoti.Add(item);
                    }
                }
                else {
                    // An empty result still yields one row, typed EmptyNotification with IdMsg 0,
                    // so the online branch always returns at least one item; its two texts pass
                    // through TranslateText.
                    ListNoti.Add(new NotificationsModel
                    {
                        Titulo = "Nenhuma notificação",
                        SubMensagem = this.TranslateString.TranslateText("Você não tem notificações."),
                        Mensagem = this.TranslateString.TranslateText("Aqui você pode conferir as noticias, novidades e toda comunicação relativo aos eventos da fenbeLia."),
                        TipoDeNotificacao = "EmptyNotification",
                        VerificaAbertura = false,
                        MSGStatus = "msg_lida.png",
                        IdMsg = 0
                    });
                }
                serviceBackup.WriteLastBackup(ListNoti, "");
            }
            else
            {
                foreach (var item in serviceBackup.ReadLastBackup<NotificationsModel>(true, ""))
                {
                    ListNoti.Add(item);
                }
            }

            return ListNoti;
        }

        //Método ativado qd o load deve estar presente, sendo usado pela maioria das views que tem o loading spinner
        public async Task ExecuteRefreshCommand()
        {
            // The flag stays true for the whole awaited LoadAsync of the derived view model. The
            // extra OnPropertyChanged raises the event once more after SetProperty has already
            // done so.
            LoadingValues = true;
            await LoadAsync();
            LoadingValues = false;

            OnPropertyChanged("LoadingValues");
        }

        //Método que retorna o atual detail page, que foi originado da seletção do master
        public MasterDetailPage GetMaster()
        {
            // Looks only at the top page of the main page's navigation stack. If that stack is
            // empty or its top page is not a MasterDetailPage, null is returned, and callers fall
            // back to the main page's own navigation.
            var currentElement = Application.Current.MainPage;
            if (currentElement.Navigation != null && currentElement.Navigation.NavigationStack.Count() > 0)
            {
                currentElement = currentElement.Navigation.NavigationStack.LastOrDefault();
                var masterPage = currentElement as MasterDetailPage;
                if (masterPage != null)
                {
                    return masterPage;
                }
            }

            return null;
        }

        /// <summary>
        /// Translates every text, then passes an empty string third and the cancel label fourth.
        /// The popup goes onto the master's detail navigation, or onto the top of the main stack
        /// when that page is a BasePage; otherwise nothing is shown. Returns once the popup is
        /// pushed, not when it is closed.
        /// </summary>
        public async Task DisplayAlertApp(string title, string message, string Cancel)
        {
            var bindingAlert = new DisplayAlertViewModel(TranslateString.TranslateText(title), TranslateString.TranslateText(message), string.Empty, TranslateString.TranslateText(Cancel));
            var displayAlertDialog = new DisplayAlertPage { BindingContext = bindingAlert };

            var masterPage = GetMaster();

            if (masterPage != null)
            {
                await masterPage.Detail.Navigation.PushPopupAsync(displayAlertDialog);

            }
            else
            {
                if (Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() is BasePage currentPage)
                {
                    await currentPage.Navigation.PushPopupAsync(displayAlertDialog);
                }
            }
        }

        public async Task<bool> DisplayAlertApp(string title, string message, string Accept, string Cancel)
        {
            // The Cancel text is passed third and the Accept text fourth, the same positions the
            // one-button version uses for its empty string and its button label.
            var bindingAlert = new DisplayAlertViewModel(TranslateString.TranslateText(title), TranslateString.TranslateText(message), TranslateString.TranslateText(Cancel), TranslateString.TranslateText(Accept));
            var displayAlertDialog = new DisplayAlertPage { BindingContext = bindingAlert };

            var masterPage = GetMaster();

            if (masterPage != null)
            {
                await masterPage.Detail.Navigation.PushPopupAsync(displayAlertDialog);

            }
            else
            {
                if (Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() is BasePage currentPage)
                {
                    await currentPage.Navigation.PushPopupAsync(displayAlertDialog);
                }
            }

            // The loop spins on a thread-pool thread, reading Isresponse until the alert's view
            // model sets it, so the caller resumes only after the user answers. The result comes
            // from IsOK as read after the wait.
            await Task.Run(async () =>
            {
                do
                {
                } while (!bindingAlert.Isresponse);

                return bindingAlert.IsOK;

            });

            return bindingAlert.IsOK;

        }

        /// <summary>
        /// Obtem a stack de navegação e limpa antes de abrir a tela solcitada
        /// </summary>
        /// <param name="P"></param>
        /// <param name="nav"></param>
        public async Task ClearStack(Page P, INavigation nav)
        {
            // Unless P is one of the listed types, or its name contains LOGIN, MENSAGEM, CONTATOS
            // or DADOSVALIDATOR, the stack is popped to its root first. Any page with P's type
            // name is then removed, so the push that follows leaves a single instance. Exceptions
            // are written to the console, and the caller carries on with whatever stack remains.
            try
            {
                /*bloco que limpa a stack nao usando as telas do menu pq causa null reference*/
                #region bloco de limpeza das paginas do stack de navegação menos da chaveada
                if (P.GetType() != typeof(DetailPage) && P.GetType() != typeof(TrocarEventosPage) && P.GetType() != typeof(InformacoesPage) && P.GetType() != typeof(NotificacoesDetailPage) && P.GetType() != typeof(NotificacaoPage) && P.GetType() != typeof(NoticiasDetailPage) && P.GetType() != typeof(RecuperarSenhaPage) && P.GetType() != typeof(EnsalamentoPage) && P.GetType() != typeof(DetailPatrocinadorPage) && P.GetType() != typeof(CustomizedCardPage) && P.GetType() != typeof(ConfigVisitCardPage) && P.GetType() != typeof(FraternoPage) && P.GetType() != typeof(CustomizedNotificationPage) && P.GetType() != typeof(ParticipantesDetailPage) && P.GetType() != typeof(ParticipantesAgrupadosDetailPage) && P.GetType() != typeof(DisplayAlertPage) &&
                    !P.GetType().Name.ToUpper().Contains("LOGIN") && !P.GetType().Name.ToUpper().Contains("MENSAGEM") && !P.GetType().Name.ToUpper().Contains("CONTATOS") && !P.GetType().Name.ToUpper().Contains("DADOSVALIDATOR"))
                {
                    await nav.PopToRootAsync(false);
                }
                // The stack is copied before removal because RemovePage changes NavigationStack
                // during the loop.
                foreach (Page page in nav.NavigationStack.ToList())
                {
                    if (P.GetType().Name == page.GetType().Name)
                    {
                        nav.RemovePage(page);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERRO REMOVEPAGES: " + ex.Message);
            }
        }

        /// <summary>
        /// The type argument is not used: this only pops nav to its root without animation and
        /// writes any exception to the console.
        /// </summary>
        public async Task ClearStackNotification(Type P, INavigation nav)
        {
            try
            {
                await nav.PopToRootAsync(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERRO NAVIGATIONS POPTOROOT 607 BASEVIEWMODEL: " + ex.Message);
            }
        }

        //metodo que destroi stack de todas as telas quando escolhe alguma coisa do menu
        public void ClearMain(Page P, INavigation nav)
        {

            // Removes every page except DisplayAlertPage and TransparenciaPage; P is not
            // consulted. The first RemovePage that throws ends the method and leaves the remaining
            // pages in place.
            foreach (Page page in nav.NavigationStack.ToList())
            {
                try
                {
                    if (page.GetType() != typeof(DisplayAlertPage) && page.GetType() != typeof(TransparenciaPage))
                        nav.RemovePage(page);
                }
                catch
                {
                    return;
                }
            }
        }

        //metodo que destroi stack da mesma tela, util para chamar uma mesma tela com informacoes diferentes
        public void ClearPage(Page P, INavigation nav)
        {

            // Matches by substring, ignoring case: every page whose type name contains P's type
            // name is removed, including an existing page of P's own type.
            foreach (Page page in nav.NavigationStack.ToList())
            {
                if (page.GetType().Name.ToUpper().Contains(P.GetType().Name.ToUpper()))
                {
                    nav.RemovePage(page);
                }
            }
        }



        #endregion

        

        /// <summary>
        /// Only a user with a nonzero codigousuario gets a message service, taken from
        /// MessageService.GetInstance with the given hub service. For code 0, messageService keeps
        /// whatever value it already had.
        /// </summary>
        public void ConnectSignalr(Login user, IHubApiService hubServiceMain)
        {
            if (user.codigousuario != 0)
            {
                messageService = MessageService.GetInstance(user, hubServiceMain);
            }

        }
    }
}
