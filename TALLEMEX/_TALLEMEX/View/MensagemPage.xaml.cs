/*
 * Code-behind for the chat screen, which reads its view model from the binding context, recolours
 * the detail navigation bar when shown, and drops the view model's message subscriptions when
 * hidden.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MensagemPage : BasePage
    {
        /// <summary>
        /// Yields null when the binding context is not a MensagemViewModel.
        /// </summary>
        ViewModels.MensagemViewModel ViewModel => BindingContext as ViewModels.MensagemViewModel;

        public MensagemPage()
        {
            BindingContext = ViewModel;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Recolours only when the first page on the stack is a MasterDetailPage whose Detail
            // is a NavigationPage; otherwise the bar is left unchanged.
            if (Application.Current.MainPage?.Navigation?.NavigationStack?.First() is MasterDetailPage)
            {
                var masterPage = (Application.Current.MainPage?.Navigation?.NavigationStack?.First()) as MasterDetailPage;
                if (masterPage.Detail is NavigationPage)
                {
                    var page = masterPage.Detail as NavigationPage;
                    page.BarBackgroundColor = (Color)Application.Current.Resources["ChatBlueCollorDefault"];
                }
            }
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing only takes effect when the view model instance is the subscriber that
            // registered for these message names.
            MessagingCenter.Unsubscribe<MessageService, Mensagem>(ViewModel, "AddMensagemPage");
            MessagingCenter.Unsubscribe<MessageService, int>(ViewModel, "ReadMensagemPage");
            base.OnDisappearing();
        }
    }
}
