/*
 * Code-behind for a visit-card settings page. After the XAML loads, it exposes the user image and
 * two exchange switches as public fields. Each time the page appears, it passes the phone and
 * email switches to the bound view model.
 */
using _TALLEMEX.UI.Behaviors;
using _TALLEMEX.ViewModels;
using FFImageLoading.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigVisitCardPage : BasePage
    {
        /// <summary>
        /// Public references to XAML-named controls, filled in the constructor only after
        /// InitializeComponent has created them.
        /// </summary>
        public CachedImage ImgUser;
        public Switch ExchangeemailacceptSwitch;
        public Switch ExchangetelefoneacceptSwitch;

        /// <summary>
        /// Null when BindingContext is unset or of another type, because the as-cast returns null
        /// instead of throwing.
        /// </summary>
        ConfigVisitCardViewModel ViewModel => BindingContext as ConfigVisitCardViewModel;

        public ConfigVisitCardPage()
        {
            InitializeComponent();

            ImgUser = imgUser;

            BindingContext = ViewModel;
            ExchangeemailacceptSwitch = exchangeemailacceptSwitch;
            ExchangetelefoneacceptSwitch = exchangetelefoneacceptSwitch;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Skips the hand-off when there is no matching view model. Otherwise the switches are
            // handed over again on every appearance.
            if(ViewModel != null)
            {
                ViewModel.switchPhone = exchangetelefoneacceptSwitch;
                ViewModel.switchEmail = exchangeemailacceptSwitch;
            }
        }
    }
}
