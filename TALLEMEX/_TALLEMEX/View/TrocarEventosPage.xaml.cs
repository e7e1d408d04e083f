/*
 * Code-behind for the change-event list: hands the list to the view model, which disables it
 * while an event is being switched.
 */
using _TALLEMEX.ViewModels;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrocarEventosPage : BasePage
    {
        private TrocarEventosViewModel ViewModel => BindingContext as TrocarEventosViewModel;

        public TrocarEventosPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ViewModel != null)
                ViewModel.ListviewTrocar = ListViewEventos;
        }
    }
}
