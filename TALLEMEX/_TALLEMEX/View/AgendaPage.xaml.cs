/*
 * Agenda page code-behind that forwards date-picker events and the list control to the bound view
 * model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _TALLEMEX.ViewModels;
using _TALLEMEX.UI.Effects;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaPage : BasePage
    {
        /// <summary>
        /// Re-cast on each read, so it is null if the binding context is another type.
        /// </summary>
        private AgendaViewModel ViewModel => BindingContext as AgendaViewModel;

        public AgendaPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

       private void OnDateSelectedPicker_Clicked(object sender, EventArgs e)
        {
            ViewModel.OnDateSelectedPicker(AgendaPicker, lvwAgenda);
        }

        private void ShowDatePicker_Tapped(object sender, EventArgs e)
        {
            // Focusing the date picker opens its dialog, so a tap elsewhere can show it.
            AgendaPicker.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection lets the same agenda row be selected again after returning.
            lvwAgenda.SelectedItem = null;
        }

    }
}
