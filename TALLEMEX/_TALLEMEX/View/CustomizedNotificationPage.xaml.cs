/*
 * Code-behind of the notification settings page. When the binding context becomes a
 * CustomizedNotificationViewModel, the page hands its four named switch controls to that view
 * model's fields. Each Toggled handler runs the matching view model command without a parameter.
 * While the context is null or of another type, the handlers do nothing.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomizedNotificationPage : BasePage
    {
        CustomizedNotificationViewModel ViewModel => BindingContext as CustomizedNotificationViewModel;

        public CustomizedNotificationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs for every new context, so a replacing view model also receives the controls. The
        /// controls already exist because the constructor built the XAML first.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel == null) return;
            ViewModel.switchReceivedNotifications = SwitchReceivedNotifications;
            ViewModel.switchWarningsEventAccept = SwitchWarningsEventAccept;
            ViewModel.switchExchangeCardAcceptExchange = SwitchExchangeCardAcceptExchange;
            ViewModel.switchExchangeMessageAcceptExchange = SwitchExchangeMessageAcceptExchange;
        }

        void ReceivedNotifications_Toggled(object sender, ToggledEventArgs e) => ViewModel?.ReceivedNotificationsAcceptExchangeSelectedCommand.Execute(null);
        void WarningsEventAccept_Toggled(object sender, ToggledEventArgs e) => ViewModel?.WarningsEventAcceptExchangeSelectedCommand.Execute(null);
        void ExchangeCardAcceptExchange_Toggled(object sender, ToggledEventArgs e) => ViewModel?.ExchangeCardAcceptExchangeSelectedCommand.Execute(null);
        void ExchangeMessageAcceptExchange_Toggled(object sender, ToggledEventArgs e) => ViewModel?.ExchangeMessageAcceptExchangeSelectedCommand.Execute(null);
    }
}
