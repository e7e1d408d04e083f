/*
 * Code-behind for the mailing page: tapping the report link finds the last saved mailing report
 * for the current event and guest, then opens that file in the device's default viewer.
 */
using System;
using _TALLEMEX.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MailingPage : BasePage
    {
        /// <summary>
        /// Uses an 'as' cast, so this is null whenever the binding context is not a
        /// MailingViewModel.
        /// </summary>
        private ViewModels.MailingViewModel ViewModel => BindingContext as ViewModels.MailingViewModel;

        public MailingPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }


        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The backup key is the event code followed directly by the guest code, with no
            // separator between them.
            var file = ViewModel.serviceBackup.ReadLastBackup<Models.MailingCheckModel>(ViewModel.EventoAtual.codigoevento.ToString() + ViewModel.HubService.UserDetail.codigoconvidado.ToString());
            await Launcher.OpenAsync(new OpenFileRequest() { File = new ReadOnlyFile(file.path) });
        }
    }
}
