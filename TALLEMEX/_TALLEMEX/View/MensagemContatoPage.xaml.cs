/*
 * Code-behind for a contact-message page that resets its list selection on showing, recolors the
 * detail navigation bar when the app's first page is a master-detail page, and stops the view
 * model's "ReceiveMessage" subscription on leaving. A button handler either focuses the search
 * entry or clears its text.
 */
using System;
using System.Linq;
using _TALLEMEX.UI.Behaviors;
using _TALLEMEX.UI.Converters;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Effects;
using _TALLEMEX.ViewModels;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Grid = Xamarin.Forms.Grid;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MensagemContatoPage : BasePage
    {
        /// <summary>
        /// Yields null when the binding context is unset or of another type.
        /// </summary>
        private MensagemContatoViewModel ViewModel => BindingContext as MensagemContatoViewModel;

        public MensagemContatoPage()
        {
            BindingContext = ViewModel;

            InitializeComponent();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection lets the same contact be tapped again, since selection events
            // fire only when the selected item changes.
            ListViewContatos.SelectedItem = null;

            if(Application.Current.MainPage == null) return;

            var masterDetailPage = Application.Current.MainPage.Navigation?.NavigationStack?.First() as MasterDetailPage;

            if(masterDetailPage == null) return;

            var navigationPage = masterDetailPage.Detail as NavigationPage;

            if(navigationPage != null)
                navigationPage.BarBackgroundColor = (Color)Application.Current.Resources["ChatBlueCollorDefault"];
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes the view model's subscription to MessageService "ReceiveMessage" messages.
            MessagingCenter.Unsubscribe<Service.MessageService>(ViewModel, "ReceiveMessage");
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            // Hidden search frame: focus the entry; visible: clear any typed text.
            if (!FrameEntry.IsVisible)
            {
                EntrySearch.Focus();
            }
            else
            {
                if (!string.IsNullOrEmpty(EntrySearch.Text))
                {
                    EntrySearch.Text = string.Empty;
                }
            }
        }
    }
}
