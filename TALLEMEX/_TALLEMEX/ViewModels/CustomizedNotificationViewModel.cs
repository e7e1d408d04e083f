/*
 * Drives the notification settings screen, where four switches, set as Switch properties from
 * outside, map to flags in NotificationConfigurations. Each command writes the whole object to the
 * local backup and to HubService. LoadAsync requires a connection and reads the configs from
 * HubService, falling back to the backup. When the master "received notifications" flag is off, it
 * disables and dims the three dependent switches instead of binding the configs.
 * ReceivedNotificationsCommand flips that master flag and holds AllNotify false while it runs,
 * which makes the other three commands skip their saves.
 */
using _TALLEMEX.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZXing;
using Xamarin.Forms;
using System.Net.Sockets;
using Xamarin.Essentials;

namespace _TALLEMEX.ViewModels
{
    public class CustomizedNotificationViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned by LoadAsync only when received notifications are on; otherwise it keeps its
        /// previous value, which is null on first load.
        /// </summary>
        public NotificationsConfigs NotificationConfigurations { get; set; }
        public ICommand ReceivedNotificationsAcceptExchangeSelectedCommand { get; }
        public ICommand WarningsEventAcceptExchangeSelectedCommand { get; }
        public ICommand ExchangeCardAcceptExchangeSelectedCommand { get; }
        public ICommand ExchangeMessageAcceptExchangeSelectedCommand { get; }
        /// <summary>
        /// Assigned from outside this class. LoadAsync uses the three dependent switches without
        /// null checks when the master flag is off, so they must be set before it runs.
        /// </summary>
        public Switch switchReceivedNotifications { get; set; }
        public Switch switchWarningsEventAccept { get; set; }
        public Switch switchExchangeCardAcceptExchange { get; set; }
        public Switch switchExchangeMessageAcceptExchange { get; set; }

        /// <summary>
        /// While false, the three dependent commands skip saving. It is cleared only for the
        /// duration of ReceivedNotificationsCommand.
        /// </summary>
        bool AllNotify = true;

        public CustomizedNotificationViewModel()
        {
            ReceivedNotificationsAcceptExchangeSelectedCommand = new Command(() => { ReceivedNotificationsCommand(); });
            WarningsEventAcceptExchangeSelectedCommand = new Command(() => { WarningsEventAcceptCommand(); });
            ExchangeCardAcceptExchangeSelectedCommand = new Command(() => { ExchangeCardAcceptCommand(); });
            ExchangeMessageAcceptExchangeSelectedCommand = new Command(() => { ExchangeMessagesAcceptCommand(); });
            GetMaster();
        }

        ICommand fecharCommand;
        public ICommand FecharCommand =>
            fecharCommand ?? (fecharCommand = new Command(async () => await ExecutefecharCommand()));
        /// <summary>
        /// Pops the current page from the navigation stack with no save, since each toggle has
        /// already been saved.
        /// </summary>
        async Task ExecutefecharCommand()
        {
            await Navigation.PopAsync();
        }

        public override async Task LoadAsync()
        {
            // This default instance is replaced on the online path. Offline, the page is popped
            // and it is never used.
            NotificationsConfigs notificationConf = new NotificationsConfigs();

            if (await ConnectionsService.VerifyConnect())
            {
                notificationConf = await HubService.GetNotificationConfigsAsync();
                if (notificationConf == null)
                    notificationConf = serviceBackup.ReadLastBackup<NotificationsConfigs>();

                if (notificationConf != null)
                {
                    // When notifications are off, the configs are not bound, so the dependent
                    // switches keep their current toggles and are only disabled and dimmed to half
                    // opacity.
                    if (notificationConf.receivednotificationsaccept)
                        NotificationConfigurations = notificationConf;
                    else
                    {
                        switchExchangeCardAcceptExchange.IsEnabled = false;
                        switchWarningsEventAccept.IsEnabled = false;
                        switchExchangeMessageAcceptExchange.IsEnabled = false;
                        switchExchangeCardAcceptExchange.Opacity = 0.5;
                        switchWarningsEventAccept.Opacity = 0.5;
                        switchExchangeMessageAcceptExchange.Opacity = 0.5;
                    }
                }
            }
            else
            {
                await DisplayAlertApp("Aviso", "Verfique sua conexão, não é possivel configurar as notificações no modo off-line.", "OK");
                await Navigation.PopAsync();
            }

            // Raised on every path, including after the offline pop.
            OnPropertyChanged("NotificationConfigurations");
        }

        /// <summary>
        /// Async void, so the awaited server updates finish after the caller returns, and AllNotify
        /// stays false until they do. When any switch is missing, it only raises the property
        /// change.
        /// </summary>
        public async void ReceivedNotificationsCommand()
        {
            AllNotify = false;
            if (switchReceivedNotifications != null &&
                switchExchangeCardAcceptExchange != null &&
                switchWarningsEventAccept != null &&
                switchExchangeMessageAcceptExchange != null)
            {
                // Turning off saves the flag to the backup first, then to the server, and only
                // then disables and dims the dependent switches.
                if (!switchReceivedNotifications.IsToggled)
                {
                    NotificationConfigurations.receivednotificationsaccept = false;
                    serviceBackup.WriteLastBackup<NotificationsConfigs>(NotificationConfigurations);
                    await HubService.UpdateNotificationConfigsAsync(NotificationConfigurations);
                    switchExchangeCardAcceptExchange.IsEnabled = false;
                    switchWarningsEventAccept.IsEnabled = false;
                    switchExchangeMessageAcceptExchange.IsEnabled = false;
                    switchExchangeCardAcceptExchange.Opacity = 0.5;
                    switchWarningsEventAccept.Opacity = 0.5;
                    switchExchangeMessageAcceptExchange.Opacity = 0.5;
                }
                else
                {
                    switchExchangeCardAcceptExchange.IsEnabled = true;
                    switchWarningsEventAccept.IsEnabled = true;
                    switchExchangeMessageAcceptExchange.IsEnabled = true;
                    switchExchangeCardAcceptExchange.Opacity = 1;
                    switchWarningsEventAccept.Opacity = 1;
                    switchExchangeMessageAcceptExchange.Opacity = 1;
                    OnPropertyChanged("switchExchangeCardAcceptExchange");
                    OnPropertyChanged("switchWarningsEventAccept");
                    OnPropertyChanged("switchExchangeMessageAcceptExchange");
                    // On turning back on, the backed-up configs are preferred, then the current
                    // object, then a new one. This restores the dependent flags saved earlier
                    // before the master flag is set to true.
                    NotificationConfigurations = serviceBackup.ReadLastBackup<NotificationsConfigs>() ?? NotificationConfigurations ?? new NotificationsConfigs();
                    NotificationConfigurations.receivednotificationsaccept = true;
                    serviceBackup.WriteLastBackup<NotificationsConfigs>(NotificationConfigurations);
                    await HubService.UpdateNotificationConfigsAsync(NotificationConfigurations);
                }
            }

            OnPropertyChanged("NotificationConfigurations");
            AllNotify = true;
        }

        /// <summary>
        /// Relies on the binding having already updated the flag inside NotificationConfigurations;
        /// it saves the whole object, not just this flag.
        /// </summary>
        public async void WarningsEventAcceptCommand()
        {
            if (AllNotify)
            {
                serviceBackup.WriteLastBackup<NotificationsConfigs>(NotificationConfigurations);
                await HubService.UpdateNotificationConfigsAsync(NotificationConfigurations);
            }
        }

        /// <summary>
        /// Same save as the warnings command; the toggled flag travels inside the shared configs
        /// object.
        /// </summary>
        public async void ExchangeCardAcceptCommand()
        {
            if (AllNotify)
            {
                serviceBackup.WriteLastBackup<NotificationsConfigs>(NotificationConfigurations);
                await HubService.UpdateNotificationConfigsAsync(NotificationConfigurations);
            }
        }

        /// <summary>
        /// Same save again. Each dependent toggle therefore writes the full configs both locally
        /// and to HubService.
        /// </summary>
        public async void ExchangeMessagesAcceptCommand()
        {
            if (AllNotify)
            {
                serviceBackup.WriteLastBackup<NotificationsConfigs>(NotificationConfigurations);
                await HubService.UpdateNotificationConfigsAsync(NotificationConfigurations);
            }
        }
    }
}
