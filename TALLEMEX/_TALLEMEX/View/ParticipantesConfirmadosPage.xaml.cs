/*
 * Code-behind for a page whose view model drives a search mode. Tapping the search button swaps
 * text and search visibility, plays a short press animation, runs the view model's participant
 * search command, and then focuses the entry if its frame is visible.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticipantesConfirmadosPage : BasePage
    {

        /// <summary>
        /// Yields null when the binding context is missing or of another type.
        /// </summary>
        ParticipantesConfirmadosViewModel ViewModel => BindingContext as ParticipantesConfirmadosViewModel;

        public ParticipantesConfirmadosPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

        async void SearchCommand(object sender, EventArgs e)
        {

            if (!ViewModel.VisibleSearch)
            {
                ViewModel.VisibleText = false;
                ViewModel.VisibleSearch = true;
                EntrySearch.Text = string.Empty;
            }
            else
            {
                ViewModel.VisibleText = true;
                ViewModel.VisibleSearch = false;
            }

            // Shrinks to 90% over 50 ms, pauses 100 ms, then restores over 50 ms, so the search
            // starts about 200 ms after the tap.
            await ButtonSearch.ScaleTo(.9, 50, Easing.Linear);
            await Task.Delay(100);
            await ButtonSearch.ScaleTo(1, 50, Easing.Linear);
            ViewModel.SearchParticipantesCommand.Execute(this);

            if (FrameEntry.IsVisible)
            {
                FrameEntry.Focus();
                EntrySearch.Focus();
            }
            
        }
    }
}
