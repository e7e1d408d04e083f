/*
 * Shows a popup alert driven by a DisplayAlertViewModel that must already be its binding context.
 * On appearing it sizes the buttons and sets IsDialogAlert from whether Cancel text exists. It
 * then awaits a background loop that spins until Isresponse is true, which OnDisappearing sets
 * when the popup closes.
 */
using _TALLEMEX.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayAlertPage : PopupPage
    {
        private DisplayAlertViewModel ViewModelPopup => BindingContext as DisplayAlertViewModel;
        public bool Result { get; set; }
        private Action AfterHideCallback { get; set; }
        public DisplayAlertPage()
        {
            InitializeComponent();
            BindingContext = ViewModelPopup;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModelPopup == null)
                return;

            // Shares the screen width minus 105 units between two buttons, so a width of 405 gives
            // 150 each.
            ViewModelPopup.SizeButton = (((App.ScreenWidth - 60) - 45) / 2);

            AfterHideCallback = () =>
            {
                if (!string.IsNullOrEmpty(ViewModelPopup.Cancel))
                    ViewModelPopup.IsDialogAlert = true;
                else
                    ViewModelPopup.IsDialogAlert = false;
            };

            AfterHideCallback?.Invoke();

            await Task.Run(() =>
            {
                try
                {
                    while (ViewModelPopup?.Isresponse == false)
                    {

                    }
                }
                catch (Exception)
                {
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Setting the flag ends the wait loop started in OnAppearing.
            ViewModelPopup.Isresponse = true;
        }
    }
}
