/*
 * Code-behind for a grouped participant list page: tap handlers move focus to the search entry or
 * the filter picker, and each appearance resets the list selection and may enable a download
 * button.
 */
using System;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticipantesAgrupadosPage : BasePage
    {
        /// <summary>
        /// Yields null when the binding context is not a ParticipantesAgrupadosViewModel, so
        /// OnAppearing needs it set before the page shows.
        /// </summary>
        private ParticipantesAgrupadosViewModel ViewModel => BindingContext as ParticipantesAgrupadosViewModel;

        public ParticipantesAgrupadosPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }

        private void SearchCommand(object sender, EventArgs e)
        {
            EntrySearch.Focus();
        }

        private void FocusPicker_Tapped(object sender, EventArgs e)
        {
            FilterPicker.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == "iOS")
            {
                // Scrolling uses SelectedItem, so it must run before the selection is cleared
                // below.
                participantesListView.ScrollTo(participantesListView.SelectedItem, ScrollToPosition.Start, true);
            }

            participantesListView.SelectedItem = null;

            // Only these guest-type codes turn the button on; nothing here hides it for other
            // codes.
            if (ViewModel.EventoAtual.tipoconvidado == 1010 ||
                ViewModel.EventoAtual.tipoconvidado == 1137 ||
                ViewModel.EventoAtual.tipoconvidado == 1510 || 
                ViewModel.EventoAtual.tipoconvidado == 1511 ||
                ViewModel.EventoAtual.tipoconvidado == 1593 ||  
                ViewModel.EventoAtual.tipoconvidado == 1594)
            {
                downloadButton.IsVisible = true;
                downloadButton.IsEnabled = true;
            }
        }
    }
}
