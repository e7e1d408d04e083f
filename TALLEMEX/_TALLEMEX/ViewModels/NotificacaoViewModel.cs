/*
 * Loads notifications into an observable list for binding, with LoadingValues raised while it
 * runs. Results come from GetMessages; when VerifyConnect reports false and those results are
 * null, the last backup is read instead, and ConnectionResponse records that check. Each item is
 * then given the screen width and added to the list, after which the root page's detail navigation
 * is enabled.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using _TALLEMEX.Models;
using _TALLEMEX.Services;

namespace _TALLEMEX.ViewModels
{
    public class NotificacaoViewModel : BaseViewModel
    {
        public ObservableCollection<NotificationsModel> NotificationList { get; }

        bool connectionResponse;
        public bool ConnectionResponse
        {
            get { return connectionResponse; }
            set { SetProperty(ref connectionResponse, value); }
        }

        int appWidth;
        public int AppWidth
        {
            get { return appWidth; }
            set { SetProperty(ref appWidth, value); }
        }

        public NotificacaoViewModel()
        {
            NotificationList = new ObservableCollection<NotificationsModel>();
            // AppWidth is read once here and copied into every item that LoadAsync adds.
            AppWidth = App.ScreenWidth;
        }

        public override async Task LoadAsync()
        {
            LoadingValues = true;

            var results = await GetMessages();
            // GetMessages runs before this check, so the backup is read only when GetMessages
            // returned null.
            if (await ConnectionsService.VerifyConnect() == false)
            {
                ConnectionResponse = true;
                if (results == null)
                {
                    results = new ObservableCollection<NotificationsModel>();
                    foreach (var item in serviceBackup.ReadLastBackup<NotificationsModel>(true, string.Empty))
                    {
                        results.Add(item);
                    }
                }
            }
            else
                ConnectionResponse = false;

            NotificationList.Clear();
            if (results != null)
            {
                foreach (var itens in results)
                {
                    // A title made only of digits, such as "4521", is replaced by the fixed
                    // contact-request label, while "45a" is kept.
                    if (Regex.IsMatch(itens.Titulo, @"^\d+$"))
                        itens.Titulo = "Solicitação de contato:";

                    itens.AppWidth = AppWidth;
                    NotificationList.Add(itens);
                }
            }

            OnPropertyChanged("NotificationList");

            // The detail is enabled only when the first page on the navigation stack is a
            // MasterDetailPage whose Detail is a NavigationPage.
            var masterDetailPage = Application.Current.MainPage?.Navigation?.NavigationStack?.First() as MasterDetailPage;
            if (masterDetailPage != null)
            {
                var navigationPage = masterDetailPage.Detail as NavigationPage;
                if (navigationPage != null)
                    navigationPage.IsEnabled = true;
            }

            LoadingValues = false;
        }
    }
}
