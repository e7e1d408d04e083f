/*
 * Shows one technical activity passed in with the current event. On load it checks whether the
 * activity's PDF address can be reached and stores the answer in PdfExists. It opens the PDF in a
 * modal viewer only when a connection is available, and closes its own modal page once.
 */
using _TALLEMEX.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class AtividadesTecnicasDetailViewModel : BaseViewModel
    {
        #region Propriedades

        bool pdfexists = false;
        bool isClosedPage;

        /// <summary>
        /// A new command is created on each read of this property.
        /// </summary>
        public ICommand ShowArquivoPdfCommand => new Command(async () => await ShowArquivoPdf());

        public ICommand FecharCommand => new Command(async () => await Fechar(), () => IsEnabled);
        #endregion
        public AtividadeTecnica AtividadeTecnica { get; set; }
        public bool PdfExists { get => pdfexists; set => SetProperty(ref pdfexists, value); }
        public AtividadesTecnicasDetailViewModel(AtividadeTecnica atividadeTecnica, Eventos eventoAtual)
        {
            AtividadeTecnica = atividadeTecnica;
            EventoAtual = eventoAtual;
        }

        public override async System.Threading.Tasks.Task LoadAsync()
        {
            PdfExists = await HubService.URLExists(AtividadeTecnica.pdf);
        }
        /// <summary>
        /// isClosedPage makes repeated close requests pop the modal at most once.
        /// </summary>
        private async System.Threading.Tasks.Task Fechar()
        {
            if (!isClosedPage)
                await Navigation.PopModalAsync();

            isClosedPage = true;
        }

        /// <summary>
        /// Without a connection, an alert is shown instead of the viewer.
        /// </summary>
        private async System.Threading.Tasks.Task ShowArquivoPdf()
        {
            if (await ConnectionsService.VerifyConnect())
            {
                await PushAsyncModal<PdfViewModel>(new object[] { AtividadeTecnica.pdf });
            }
            else
                await DisplayAlertApp("Aviso", "Não é possivel abrir o arquivo. Verifique sua conexão e tente novamente.", "Ok");

        }
    }
}
