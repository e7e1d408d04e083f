/*
 * Shows a grouped list of ListViewEnsalamento groups; on iOS, each change of the list's
 * ItemsSource scrolls to the first item of the current-activity group, and each appearance clears
 * the selection, skipping base appearing work outside Android while an item was still selected.
 */
using _TALLEMEX.Models;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using _TALLEMEX.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnsalamentoPage : BasePage
    {
        ViewModels.EnsalamentoViewModel ViewModel => BindingContext as ViewModels.EnsalamentoViewModel;
        public EnsalamentoPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;


            if (Device.RuntimePlatform == Device.iOS)
            {
                ensalamentoListView.PropertyChanged += OnPropertyChanged;
            }
        }
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName)
            {
                ListView list = sender as ListView;
                // The groups are cast from the non-generic collection; Count > 0 keeps First()
                // below from throwing on an empty current group.
                ListViewEnsalamento atividadeAtual = ((ICollection)list.ItemsSource).Cast<ListViewEnsalamento>().FirstOrDefault(p => p.AtividadeAtual && p.Count > 0);
                if (atividadeAtual != null)
                {
                    list.ScrollTo(atividadeAtual.First(), atividadeAtual, ScrollToPosition.Start, false);
                }
            }
        }

        protected override void OnAppearing()
        {
            if (ensalamentoListView.SelectedItem == null || Device.RuntimePlatform == Device.Android)
                base.OnAppearing();

            // Clearing the selection here means the next appearance finds none and runs
            // base.OnAppearing on every platform.
            ensalamentoListView.SelectedItem = null;
        }
    }
}
