/*
 * Turns off the master page's swipe gesture while the notification list is visible and turns it
 * back on when the page goes away, using the master page the view model returns.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacaoPage : BasePage
    {
        /// <summary>
        /// Public handle to the XAML-named list, assigned after InitializeComponent.
        /// </summary>
        public ListView notificacaoLista;

        NotificacaoViewModel ViewModel => BindingContext as NotificacaoViewModel;
        public NotificacaoPage()
        {

            InitializeComponent();
            BindingContext = ViewModel;
            notificacaoLista = ListaNotificacao;

        }

        protected async override void OnAppearing()
        {
            // Without a view model, this returns before base.OnAppearing runs.
            if (ViewModel == null) return;
            var MasterPage = ViewModel.GetMaster();

            if (MasterPage != null)
                MasterPage.IsGestureEnabled = false;

            // Passes the page's current width to the view model.
            ViewModel.RelativeListNotification = this.Width;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The null-conditional lets base.OnDisappearing still run when no view model is bound.
            var MasterPage = ViewModel?.GetMaster();

            if (MasterPage != null)
                MasterPage.IsGestureEnabled = true;
            base.OnDisappearing();
        }
    }
}
