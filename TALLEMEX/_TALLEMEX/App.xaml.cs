/*
 * Builds the first screen from whether a "Token" key exists in the application properties, then
 * subscribes to messages that drive sign-in and sign-out. Three sign-in handlers save the token,
 * write the user and default notification settings to backups, fetch events through the shared hub
 * service and replace the navigation stack with a main page. Three sign-out handlers clear
 * properties and backups, push a login page, trim the master-detail stacks and cancel push
 * notifications. A version check runs once at construction and again on every resume, comparing
 * the server's version code with the last stored one.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.Services;
using _TALLEMEX.View;
using _TALLEMEX.ViewModels;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX
{
    public partial class App : Application
    {
        /// <summary>
        /// Shared API client. The constructor creates one, then SetMainPage replaces it, so the
        /// handlers, the first main page and the version check all use SetMainPage's instance.
        /// </summary>
        private IHubApiService HubService;
        /// <summary>
        /// Writes the signed-in user's details in the sign-in handlers, apart from the
        /// BackupService instances used for the other backups.
        /// </summary>
        private UI.Controls.ControlBackup backupService;
        public MessageService messageService;

        /// <summary>
        /// Holds the push state restored from backup on iOS; only SetMainPage reads it.
        /// </summary>
        private Services.NotifyModelReceived NotificationIOS { get; set; }

        private NotificationsModel NotifyModel;
        private Services.MessageReceived MessageIOS { get; set; }


        public static bool isNotifyAndroid = false;
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }
        public static float ScreenDensity { get; set; }

        Action AfterHideCallback { get; set; }

        public static MasterDetailPage MasterDetail { get; set; }

        #region public Notify Push
        /// <summary>
        /// Returns the last NotifyModelReceived saved through BackupService. SetMainPage treats a
        /// null result as no saved push and assigns the return value over the property set here.
        /// </summary>
        public NotifyModelReceived ExecuteAppNotify()
        {
            BackupService serviceBackupView = new BackupService();
            NotificationIOS = new Services.NotifyModelReceived();
            return serviceBackupView.ReadLastBackup<NotifyModelReceived>();
        }

        /// <summary>
        /// Resets MessageIOS to a fresh object but returns the saved MessageReceived without
        /// storing it in that property.
        /// </summary>
        public MessageReceived ExecuteAppMessage()
        {
            BackupService serviceBackupView = new BackupService();
            MessageIOS = new Services.MessageReceived();
            return serviceBackupView.ReadLastBackup<MessageReceived>();
        }
        #endregion


        #region Aplicação Constructor
        /// <summary>
        /// Picks the root page: a login navigation page when no token is saved, otherwise a main
        /// page whose view model receives the hub service, the notification flag and the launch
        /// notification model.
        /// </summary>
        private void SetMainPage( 
            BackupService serviceBackup, 
            bool IsNotification, 
            NotificationsModel notifyNew)
        {
            NotifyModel = notifyNew;

            HubService = new HubApiService();

            #region get IOS values
            // On iOS a saved push can raise the flag but never lower it. A saved true replaces the
            // launch argument, while a saved false or a missing backup leaves the argument as
            // passed.
            if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
            {
                NotificationIOS = new NotifyModelReceived();
                NotificationIOS = ExecuteAppNotify();
                if (NotificationIOS != null && NotificationIOS.IsReceivedPush) 
                    IsNotification = NotificationIOS.IsReceivedPush;
            }
            #endregion

            #region MAIN PAGE
            // Only the key's presence decides, not its value. Sign-out clears all properties, so
            // the next start takes this branch.
            if (!Application.Current.Properties.ContainsKey("Token"))
            {
                var loginNavigation = new NavigationPage(new LoginPage
                {
                    BindingContext = new ViewModels.LoginViewModel()
                });
                // The bar colour is read from an application resource, so the XAML resources must
                // already be loaded. A missing key throws here.
                loginNavigation.BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["GrayBarCollorDefault"];
                MainPage = loginNavigation;
                NavigationPage.SetBackButtonTitle(this, "");
            }
            else
            {
                // Passes the launch notification model, whereas the main pages built after sign-in
                // get null instead.
                MainPage = new NavigationPage(new MainPage()
                {
                    BindingContext = new ViewModels.MainViewModel(HubService, IsNotification, notifyNew, true, true)
                    {
                        LoadingValues = true
                    }
                });
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Removes every page whose runtime type differs from P's, so after a push only pages of
        /// the new page's type remain. The check is by type, so an older page of the same type
        /// would also stay. ToList takes a snapshot because RemovePage changes the stack during the
        /// loop.
        /// </summary>
        private void ClearStack(Page P)
        {
            foreach (Page stackPage in MainPage.Navigation.NavigationStack.ToList())
            {
                if (stackPage.GetType() != P.GetType())
                    MainPage.Navigation.RemovePage(stackPage);
            }
        }

        /// <summary>
        /// The platform startup passes the launch notification flag and model. The captured
        /// IsNotification also reaches every main page built after sign-in.
        /// </summary>
        public App(
            bool IsNotification,
            NotificationsModel notifyNew)
        {
            // Must run before SetMainPage, because the login branch reads "GrayBarCollorDefault"
            // from the resources loaded here.
            InitializeComponent();

            HubService = new HubApiService();
            backupService = new UI.Controls.ControlBackup();

            // This single instance is captured by every message handler below.
            BackupService serviceBackup = new BackupService();

            #region init Page
            SetMainPage(serviceBackup, IsNotification, notifyNew);
            #endregion

            #region verify version number
            // Runs on a thread-pool thread and is not awaited, so the constructor returns before
            // the check ends. VerifyVersionApp catches its own exceptions.
            var TaskVerifyVersion = Task.Run(async () =>
            {
                await VerifyVersionApp();
            });
            #endregion

            #region Subscribe Messages

            #region Login Click
            // Sign-in from the login screen. The token is saved first, then the old backups are
            // deleted before the new ones are written, so the delete cannot remove this user's
            // data. After SavePropertiesAsync a restart opens the main page.
            MessagingCenter.Subscribe<ViewModels.LoginViewModel, Login>(this, "userLogin", async (sender, login) =>
            {
                Properties["Token"] = login.Token;
                HubService.UserDetail = login;

                serviceBackup.DeleteFilesBackup();
                await SavePropertiesAsync();

                serviceBackup.WriteLastBackup(login);
                await backupService.WriteBackupUserDetailApp(login);

                // Every notification category is switched on at each sign-in, replacing any
                // earlier choices stored in the backup.
                NotificationsConfigs configs = new NotificationsConfigs()
                {
                    receivednotificationsaccept = true,
                    exchangecardaccept = true,
                    exchangemessagesaccept = true,
                    warningseventaccept = true
                };
                serviceBackup.WriteLastBackup(configs);

                // A nonzero user code sends the settings to the server. Otherwise the event
                // carried by the login, if any, is marked current and stored as the only entry of
                // the event backup. With code 0 and no event, neither step runs.
                if (login.codigousuario != 0)
                {
                    await HubService.InsertNotificationConfigsAsync();
                }
                else if(login.evento != null)
                {
                    login.evento.eventoatual = true;
                    serviceBackup.WriteLastBackup<Eventos>(new[] { login.evento }, string.Empty);
                }

                // Awaited before the main page and its view model are created.
                await HubService.GetEventosAsync();

                // The bare Page is replaced at once; only the MainPage is pushed.
                Page initialPage = new Page();
                initialPage = new MainPage
                {
                    BindingContext = new ViewModels.MainViewModel(HubService, IsNotification, null, true, true)
                    {
                        LoadingValues = true
                    }
                };
                // The page is pushed before ClearStack runs, so the login pages beneath it can be
                // removed and the main page stays as the only page of its type.
                await MainPage.Navigation.PushAsync(initialPage);
                ClearStack(initialPage);
            });

            // Same steps for the same "userLogin" message when DadosValidatorViewModel sends it.
            // MessagingCenter matches on the sender type, so only one of the two handlers runs for
            // each message.
            MessagingCenter.Subscribe<ViewModels.DadosValidatorViewModel, Login>(this, "userLogin", async (sender, login) =>
            {
                Properties["Token"] = login.Token;
                HubService.UserDetail = login;

                serviceBackup.DeleteFilesBackup();
                await SavePropertiesAsync();

                serviceBackup.WriteLastBackup(login);
                await backupService.WriteBackupUserDetailApp(login);

                NotificationsConfigs configs = new NotificationsConfigs()
                {
                    receivednotificationsaccept = true,
                    exchangecardaccept = true,
                    exchangemessagesaccept = true,
                    warningseventaccept = true
                };
                serviceBackup.WriteLastBackup(configs);

                if (login.codigousuario != 0)
                {
                    await HubService.InsertNotificationConfigsAsync();
                }
                else if(login.evento != null)
                {
                    login.evento.eventoatual = true;
                    serviceBackup.WriteLastBackup<Eventos>(new[] { login.evento }, string.Empty);
                }

                await HubService.GetEventosAsync();

                Page initialPage = new Page();
                initialPage = new MainPage
                {
                    BindingContext = new ViewModels.MainViewModel(HubService, IsNotification, null, true, true)
                    {
                        LoadingValues = true
                    }
                };
                await MainPage.Navigation.PushAsync(initialPage);
                ClearStack(initialPage);
            });

            // SMS sign-in always sends the notification settings to the server, whatever the user
            // code is. It writes the user-detail backup only after that call and stores no event
            // from the login.
            MessagingCenter.Subscribe<ViewModels.LoginSMSViewModel, Login>(this, "userLoginSMS", async (sender, login) =>
            {
                Properties["Token"] = login.Token;
                HubService.UserDetail = login;

                serviceBackup.DeleteFilesBackup();
                await SavePropertiesAsync();

                serviceBackup.WriteLastBackup(login);

                NotificationsConfigs configs = new NotificationsConfigs()
                {
                    receivednotificationsaccept = true,
                    exchangecardaccept = true,
                    exchangemessagesaccept = true,
                    warningseventaccept = true
                };
                serviceBackup.WriteLastBackup(configs);
                await HubService.InsertNotificationConfigsAsync();
                await backupService.WriteBackupUserDetailApp(login);

                await HubService.GetEventosAsync();
                
                Page initialPage = new Page();
                initialPage = new MainPage
                {
                    BindingContext = new ViewModels.MainViewModel(HubService, IsNotification, null, true, true)
                    {
                        LoadingValues = true
                    }
                };
                await MainPage.Navigation.PushAsync(initialPage);
                ClearStack(initialPage);
            });
            #endregion

            #region Logout clicked
            // Sign-out from the settings page. Clearing the properties and saving removes the
            // token, so the next start shows the login screen.
            MessagingCenter.Subscribe<View.ConfiguracoesPage>(this, "userLogout", async sender =>
            {
                Properties.Clear();
                await SavePropertiesAsync();
                serviceBackup.DeleteFilesBackup();

                var Page = new LoginPage
                {
                    BindingContext = new ViewModels.LoginViewModel()
                };

                // The login page is pushed only when the first page of the root stack is a
                // MasterDetailPage. Otherwise it is created but not shown by this handler.
                var page = Application.Current.MainPage.Navigation.NavigationStack.ToList().First();
                if (page is Xamarin.Forms.MasterDetailPage master)
                {
                    if (Application.Current.MainPage is NavigationPage BarMaster)
                        BarMaster.BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["GrayBarCollorDefault"];

                    // After the push, ClearMain receives the new login page with each of the three
                    // navigations. Exceptions there are only written to the console, so the
                    // view-model reset and the push cancel below still run.
                    await master.Navigation.PushAsync(Page);
                    try
                    {
                        BaseViewModel baseViewModel =
                            Application.Current.MainPage.Navigation.NavigationStack.ToList().First().BindingContext as BaseViewModel;

                        if (baseViewModel != null)
                        {
                            baseViewModel.ClearMain(Page, master.Navigation);
                            baseViewModel.ClearMain(Page, master.Detail.Navigation);
                            baseViewModel.ClearMain(Page, master.Master.Navigation);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine("ERRO LOGOUT: " + ex.Message);
                    }
                }

                // Replaces the hub services on the root MainPage's view model with new instances,
                // so those instances no longer hold the UserDetail set at sign-in.
                page = Application.Current.MainPage;
                if (page.Navigation != null && page.Navigation.NavigationStack.Count > 0)
                {
                    page = page.Navigation.NavigationStack.First();
                    if (page is MainPage mainTarget)
                    {
                        MainViewModel viewModel = mainTarget.BindingContext as MainViewModel;
                        if (viewModel != null)
                        {
                            viewModel.HubServiceMain = new HubApiService();
                            viewModel.HubService = new HubApiService();
                        }
                    }
                }

                // The platform implementation is resolved through DependencyService, and the push
                // with id 0 is cancelled.
                var service = DependencyService.Get<IPushCancel>();
                service.CancelPush(0);
            });
            #endregion

            #region Logout clicked
            // Sign-out sent from the main page. Same steps as the settings-page handler, except
            // the detail's navigation bar is recoloured as well.
            MessagingCenter.Subscribe<View.MainPage>(this, "userLogout", async sender =>
            {
                Properties.Clear();
                await SavePropertiesAsync();
                serviceBackup.DeleteFilesBackup();

                var Page = new LoginPage
                {
                    BindingContext = new ViewModels.LoginViewModel()
                };

                var page = Application.Current.MainPage.Navigation.NavigationStack.ToList().First();
                if (page is Xamarin.Forms.MasterDetailPage master)
                {
                    if (Application.Current.MainPage is NavigationPage BarMaster)
                        BarMaster.BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["GrayBarCollorDefault"];
                    if (master.Detail is NavigationPage BarDetail)
                        BarDetail.BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["GrayBarCollorDefault"];

                    await master.Navigation.PushAsync(Page);
                    try
                    {
                        BaseViewModel baseViewModel =
                            Application.Current.MainPage.Navigation.NavigationStack.ToList().First().BindingContext as BaseViewModel;

                        if (baseViewModel != null)
                        {
                            baseViewModel.ClearMain(Page, master.Navigation);
                            baseViewModel.ClearMain(Page, master.Detail.Navigation);
                            baseViewModel.ClearMain(Page, master.Master.Navigation);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine("ERRO LOGOUT: " + ex.Message);
                    }
                }

                page = Application.Current.MainPage;
                if (page.Navigation != null && page.Navigation.NavigationStack.Count > 0)
                {
                    page = page.Navigation.NavigationStack.First();
                    if (page is MainPage mainTarget)
                    {
                        MainViewModel viewModel = mainTarget.BindingContext as MainViewModel;
                        if (viewModel != null)
                        {
                            viewModel.HubServiceMain = new HubApiService();
                            viewModel.HubService = new HubApiService();
                        }
                    }
                }

                var service = DependencyService.Get<IPushCancel>();
                service.CancelPush(0);
            });
            #endregion

            #region Logout clicked
            // Sign-out from the terms-of-use popup. Same steps, plus closing every open popup
            // before the push is cancelled.
            MessagingCenter.Subscribe<View.PopupUseTermAppPage>(this, "userLogout", async sender =>
            {
                Properties.Clear();
                await SavePropertiesAsync();
                serviceBackup.DeleteFilesBackup();

                var Page = new LoginPage
                {
                    BindingContext = new ViewModels.LoginViewModel()
                };

                var page = Application.Current.MainPage.Navigation.NavigationStack.ToList().First();
                if (page is Xamarin.Forms.MasterDetailPage master)
                {
                    if (Application.Current.MainPage is NavigationPage BarMaster)
                        BarMaster.BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["GrayBarCollorDefault"];

                    await master.Navigation.PushAsync(Page);
                    try
                    {
                        BaseViewModel baseViewModel =
                            Application.Current.MainPage.Navigation.NavigationStack.ToList().First().BindingContext as BaseViewModel;

                        if (baseViewModel != null)
                        {
                            baseViewModel.ClearMain(Page, master.Navigation);
                            baseViewModel.ClearMain(Page, master.Detail.Navigation);
                            baseViewModel.ClearMain(Page, master.Master.Navigation);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine("ERRO LOGOUT: " + ex.Message);
                    }
                }

                page = Application.Current.MainPage;
                if (page.Navigation != null && page.Navigation.NavigationStack.Count > 0)
                {
                    page = page.Navigation.NavigationStack.First();
                    if (page is MainPage mainTarget)
                    {
                        MainViewModel viewModel = mainTarget.BindingContext as MainViewModel;
                        if (viewModel != null)
                        {
                            viewModel.HubServiceMain = new HubApiService();
                            viewModel.HubService = new HubApiService();
                        }
                    }
                }

                // page is now either the root stack's first page or the app's main page.
                // PopAllPopupAsync closes all popups, including the one that sent the message.
                await page.Navigation.PopAllPopupAsync(true);

                var service = DependencyService.Get<IPushCancel>();
                service.CancelPush(0);
            });
            #endregion
            #endregion
        }

        /// <summary>
        /// async void, so the base call runs only after the version check finishes. Exceptions
        /// could not reach the caller, and VerifyVersionApp catches its own.
        /// </summary>
        protected async override void OnResume()
        {
            await VerifyVersionApp();
            base.OnResume();
        }

        #region Verify version APP
        /// <summary>
        /// Compares the server version code with the last one stored in backup. If none is stored,
        /// or the stored code is 0, the server value is stored and the method returns, so the first
        /// run never prompts. Example: stored 12 with server 13 prompts, while server 12 or 11 does
        /// nothing. Offline, actualVersion stays a freshly constructed model with its default code.
        /// </summary>
        public async Task VerifyVersionApp()
        {
            // Any exception, such as a network or backup failure, is caught and ignored, so
            // callers never see it and the app stays open.
            try
            {
                BackupService backupservice = new BackupService();
                VersionAppModel actualVersion = new VersionAppModel();
                VersionAppModel latestVersionNumber = backupservice.ReadLastBackup<VersionAppModel>();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    actualVersion = await HubService.GetVersionAppAsync();
                }

                if (latestVersionNumber == null || latestVersionNumber.versioncode == 0) //primeria vez que o app usuario logado
                {
                    backupservice.WriteLastBackup(actualVersion);
                    return;
                }

                if (actualVersion.versioncode > latestVersionNumber.versioncode)
                {
                    // Both answers end by closing the app. Only accepting stores the new version
                    // and opens the store, so declining prompts again on the next check.
                    if (await new BaseViewModel().DisplayAlertApp("Nova versão disponivel!",
                                             "Existe uma nova versão deste app na sua store, é necessário atualizar para ter melhor experiencia no evento.",
                                             "Ok", "Fechar"))
                    {
                        //atualizar app
                        String url = String.Empty;
                        var appId = String.Empty;

                        //atualizar o backup
                        backupservice.WriteLastBackup(actualVersion);

                        // iOS builds a store URL here. Android opens the store through
                        // Plugin.LatestVersion and leaves url empty, so the launch below is
                        // skipped.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            appId = "YOUR_APP_STORE_ID";
                            url = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" + appId + "&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
                        }
                        else if (Device.RuntimePlatform == Device.Android)
                        {
                            await Plugin.LatestVersion.CrossLatestVersion.Current.OpenAppInStore();
                        }

                        // The launch is queued on the main thread and not awaited, so
                        // closeApplication below can run before the store opens.
                        if (!String.IsNullOrWhiteSpace(url))
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Launcher.TryOpenAsync(new Uri(url));
                            });
                        }

                        // The null-conditional call skips closing when no IClose implementation is
                        // registered.
                        var service = DependencyService.Get<IClose>();
                        service?.closeApplication();
                    }
                    else
                    {
                        var service = DependencyService.Get<IClose>();
                        service?.closeApplication();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        #endregion
    }
}
