/*
 * Base class for content pages: on appearing it hooks the page to its BaseViewModel, loads it, and
 * swaps the app's main page for a login page when no token is stored. It then sets badge counts on
 * the first and last toolbar items and records a per-page usage count. Notification badges and
 * usage counts are read from and written to a BackupService created per page instance, while
 * message badges come from the MessageService instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Helpers;
using _TALLEMEX.Models;
using _TALLEMEX.Models.LogModels;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _TALLEMEX.View
{
    public abstract class BasePage : ContentPage
    {
        /// <summary>
        /// Shared by the usage-count and notification-badge methods; created in the constructor, so
        /// it is ready before OnAppearing runs.
        /// </summary>
        private BackupService serviceBackup;
        private Login login;

        public BasePage()
        {
            serviceBackup = new BackupService();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Null when BindingContext is not a BaseViewModel, which makes OnAppearing return early
        /// and skip badges, usage recording and base.OnAppearing.
        /// </summary>
        BaseViewModel ViewModel => BindingContext as BaseViewModel;

        private Constants constantToken = new Constants();

        /// <summary>
        /// Copies the view model's Title onto the page whenever the view model raises a change for
        /// "Title".
        /// </summary>
        void TitlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
            {
                Title = ViewModel.Title;
            }
        }

        protected override async void OnAppearing()
        {
            var ctlConn = new ControlConnect();

            if (ViewModel != null)
            {
                ViewModel.LoadingValues = true;
                // The page title stays blank until the view model raises a Title change.
                this.Title = "";
                ViewModel.Navigation = this.Navigation;
                // Removing before adding keeps exactly one handler attached, even though
                // OnAppearing runs every time the page is shown.
                ViewModel.PropertyChanged -= TitlePropertyChanged;
                ViewModel.PropertyChanged += TitlePropertyChanged;
                await ViewModel.LoadAsync();
            }
            else
            {
                return;
            }

            // Checked only after LoadAsync has finished.
            if (string.IsNullOrEmpty(constantToken.GetTokens()))
            {
                TranslateExtension translate = new TranslateExtension();
                var page = new LoginPage()
                {
                    BindingContext = new LoginViewModel()
                    {
                        ButtonCelQr = translate.TranslateText("Logar via Qr-Code"),
                        ButtonCelPhone = translate.TranslateText("Logar com número de celular"),
                        PlaceHolderEmail = translate.TranslateText("email@suaempresa.com.br"),
                        PlaceHolderPassword = translate.TranslateText("sua senha"),
                        LoginTextButton = translate.TranslateText("LOGIN")
                    }

                };

                Application.Current.MainPage = new NavigationPage(page)
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["GrayBarCollorDefault"]
                };

                // Once the login page is the main page, ClearMain is given the login page and the
                // master, detail and master-detail navigation objects.
                if (ViewModel.GetMaster() != null)
                {
                    ViewModel.ClearMain(page, ViewModel.GetMaster().Master.Navigation);
                    ViewModel.ClearMain(page, ViewModel.GetMaster().Detail.Navigation);
                    ViewModel.ClearMain(page, ViewModel.GetMaster().Navigation);
                }
            }

            // Reached whether or not the login page was shown.
            ViewModel.LoadingValues = false;

            base.OnAppearing();

            // The first item takes the notification badge and the last the message badge; with a
            // single item both calls target it, the message count being set second.
            var toolbaritems = ToolbarItems.FirstOrDefault();
            var toolbaritemsMSG = ToolbarItems.LastOrDefault();

            if (toolbaritems != null)
            {
                UpdateIconBadgeNotificacao(toolbaritems);
            }

            if (toolbaritemsMSG != null)
            {
                UpdateIconBadgeMSG(toolbaritemsMSG);
            }
            SaveUsabilityUserApp();
        }

        #region Methods

        public void ExecuteIspresent(MasterDetailPage master)
        {
            master.IsPresented = true;
        }

        public async Task ExecuteRootPage(MasterDetailPage master)
        {
            await master.Detail.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Keys each record by the upper-cased class name, so a page class HomePage is stored as
        /// "HOMEPAGE". A page's first record starts at 0, and each later appearance sets it to the
        /// first match's count plus one, e.g. 2 becomes 3. The whole list, including other pages'
        /// records, is written back.
        /// </summary>
        public void SaveUsabilityUserApp()
        {
            var lastBackup = serviceBackup.ReadLastBackup<UseAppModel>(true, string.Empty);
            var result = new System.Collections.Generic.List<UseAppModel>();
            if (lastBackup != null && lastBackup.Count() > 0)
            {
                var list = lastBackup?.Where(x => x.PageNameUsedThis == this.GetType().Name.ToUpper().ToString()).ToList();
                if (list != null&& list.Count() > 0 )
                {
                    var useAppModel = list.First();
                    foreach (var item in lastBackup)
                    {
                        if (item.PageNameUsedThis == useAppModel.PageNameUsedThis)
                        {
                            item.CountUsedThis = useAppModel.CountUsedThis + 1;
                        }
                        result.Add(item);
                    }
                }
                else
                {
                    foreach (var item in lastBackup)
                    {
                        result.Add(item);
                    }
                    result.Add(new UseAppModel(){ CountUsedThis = 0, PageNameUsedThis = this.GetType().Name.ToUpper().ToString()} );
                }
            }
            else
            {
                result.Add(new UseAppModel(){ CountUsedThis = 0, PageNameUsedThis = this.GetType().Name.ToUpper().ToString()} );
            }

            if (result.Count() > 0)
            {
                serviceBackup.WriteLastBackup<UseAppModel>(result, string.Empty);
            }
        }

        public string GetHaveNotificationIcon()
        {
            string iconName = "notificacao_out_off.png";

            // Looks at the page on top of the navigation stack rather than this page, giving the
            // "in" icon when that type name contains "NOTIFICA".
            if (!Navigation.NavigationStack.ToList().Last().GetType().Name.ToUpper().Contains("NOTIFICA"))
            {
                iconName = "notificacao_out_off.png";
            }
            else
            {
                iconName = "notificacao_in_off.png";
            }

            return iconName;
        }

        public string GetHaveMessageIcon()
        {
            string iconName = "notificacao_out_off.png";
            // Unlike the notification icon, this tests this page's own type name for "MENSAGE".
            if (!this.GetType().Name.ToUpper().Contains("MENSAGE"))
            {
                iconName = "mensagem_out_off.png";
            }
            else
            {
                iconName = "mensagem_in_off.png";
            }
            return iconName;
        }

        public int UpdateIconBadgeNotificacao(ToolbarItem toolbaritems)
        {
            var backupString = serviceBackup.ReadLastBackup<NotificationsModel>(true, "");
            // Sets the badge to the number of backed-up notifications whose VerificaAbertura is
            // true; if the backup read returns null, no badge is set. The method returns 0 in
            // every case.
            if (backupString != null && backupString.Count() >= 0)
            {
                var change = backupString.Where(x => x.VerificaAbertura).Count();
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, toolbaritems, $"{change}", Color.Red, Color.White);
            }
            return 0;
        }

        public int UpdateIconBadgeMSG(ToolbarItem toolbaritems)
        {
            var subtotalUnread = 0;
            // Sums UnreadMessages over every backed-up contact; when there is no service or
            // contact list the badge is still set, showing 0.
            MessageService messageService = MessageService.GetInstance(null, null);

            if (messageService != null)
            {
                if (messageService?.ListaContatosBackup != null)
                {
                    foreach (var item in messageService?.ListaContatosBackup)
                    {
                        subtotalUnread = subtotalUnread + item.UnreadMessages;
                    }
                }
            }
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, toolbaritems, $"{subtotalUnread}", Color.Red, Color.White);
            return 0;
        }
        #endregion
    }
}
