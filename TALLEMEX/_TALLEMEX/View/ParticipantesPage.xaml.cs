/*
 * Code-behind for the participants page that takes its view model from the binding context and
 * moves focus to the search entry or filter picker when tapped. Each time the page appears, it
 * scrolls the list back on iOS, clears the selection, and shows the download button for certain
 * guest-type codes of the current event.
 */
using System;
using _TALLEMEX.Services;
using _TALLEMEX.ViewModels;
using _TALLEMEX.Helpers;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Security.Cryptography;
using System.Net.WebSockets;
using System.Net.Http;
using Plugin.Media.Abstractions;
using Microsoft.EntityFrameworkCore;
namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticipantesPage : BasePage
    {
        /// <summary>
        /// Uses an as-cast, so this is null whenever the binding context is not a
        /// ParticipantesViewModel.
        /// </summary>
        private ParticipantesViewModel ViewModel => BindingContext as ParticipantesViewModel;

        public ParticipantesPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }

        void SearchCommand(object sender, EventArgs e)
        {
            EntrySearch.Focus();
        }

        void FocusPicker_Tapped(object sender, System.EventArgs e)
        {
            FilterPicker.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Runs before the selection is cleared below, so it scrolls to the item that was
                // last selected.
                participantesListView.ScrollTo(participantesListView.SelectedItem, ScrollToPosition.MakeVisible, true);
            }

            participantesListView.SelectedItem = null;
            // The button is turned on only for these six codes; for any other code its visibility
            // is left unchanged.
            if (ViewModel.EventoAtual.tipoconvidado == 1010 || ViewModel.EventoAtual.tipoconvidado == 1137 || ViewModel.EventoAtual.tipoconvidado == 1510
                || ViewModel.EventoAtual.tipoconvidado == 1511 || ViewModel.EventoAtual.tipoconvidado == 1593 || ViewModel.EventoAtual.tipoconvidado == 1594)
            {
                downloadButton.IsVisible = true;
                downloadButton.IsEnabled = true;
            }
        }
    }
}
