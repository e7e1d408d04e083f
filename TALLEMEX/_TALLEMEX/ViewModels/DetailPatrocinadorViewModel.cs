/*
 * Shows one sponsor's details, with buttons that open its file or flyer as a PDF in a modal page
 * and a button that closes this modal. Given a sponsor, the first constructor decides button
 * visibility at once. The second leaves PatrocinadorAtual null so that LoadAsync loads it from
 * HubService or, failing that, from the last backup. The Arquivo and Flyer flags decide whether
 * the file commands can execute.
 */
using _TALLEMEX.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class DetailPatrocinadorViewModel : BaseViewModel
    {
        #region Campos
        bool isClosing;
        string buttonFolder;
        #endregion
        public Cota PatrocinadorAtual { get; set; }
        /// <summary>
        /// Each read of these properties builds a new Command whose CanExecute reads Arquivo or
        /// Flyer at that moment. Because those flags raise no notification themselves, LoadAsync
        /// raises it for them.
        /// </summary>
        public ICommand ShowArquivoInteractPage => new Command(async () => await ShowArquivoPdf(PatrocinadorAtual.arquivo), () => Arquivo);
        public ICommand ShowFolderPatrocinadorPage => new Command(async () => await ShowArquivoPdf(PatrocinadorAtual.flyer), () => Flyer);
        public ICommand FecharCommand => new Command(async () => await Fechar(), () => IsEnabled);

        public bool Arquivo { get; set; }
        public bool Flyer { get; set; }
        /// <summary>
        /// Hidden only by the event-only constructor.
        /// </summary>
        public bool FecharVisible { get; set; } = true;
        public bool IsClosing
        {
            get { return isClosing; }
            set
            {
                SetProperty(ref isClosing, value, "IsClosing");
            }
        }
        public string ButtonFolder
        {
            get { return buttonFolder; }
            set
            {
                SetProperty(ref buttonFolder, value, nameof(ButtonFolder));
            }
        }

        public DetailPatrocinadorViewModel(Cota patrocinadordescricao, Eventos eventoAtual)
        {
            // Allows Fechar to pop the modal once.
            IsClosing = true;
            EventoAtual = eventoAtual;
            PatrocinadorAtual = patrocinadordescricao;
            ButtonFolder = TranslateString.TranslateText("Folder do patrocinador");
            IsVisibleButtons();
        }

        public DetailPatrocinadorViewModel(Eventos eventoAtual)
        {
            IsClosing = true;
            FecharVisible = false;
            EventoAtual = eventoAtual;
            ButtonFolder = TranslateString.TranslateText("Folder do patrocinador");
        }

        #region Metodos usados
        /// <summary>
        /// Does nothing when a sponsor was passed in. Otherwise it requests sponsor 0 and treats a
        /// null result or codigocota 0 as missing.
        /// </summary>
        public async override Task LoadAsync()
        {
            if (PatrocinadorAtual == null)
            {
                PatrocinadorAtual = await HubService.GetPatrocinadorAsync(0);
                if (PatrocinadorAtual == null || PatrocinadorAtual.codigocota == 0)
                {
                    PatrocinadorAtual = serviceBackup.ReadLastBackup<Cota>();
                    if (PatrocinadorAtual == null)
                        return;
                    // Only the backup copy has its institutional text translated, using
                    // TranslateString's Text-in, traducao-out pair.
                    TranslateString.Text = PatrocinadorAtual.textoinstitucional;
                    PatrocinadorAtual.textoinstitucional = TranslateString.traducao;
                }
                ButtonFolder = TranslateString.TranslateText("Folder do patrocinador");
                IsVisibleButtons();
                OnPropertyChanged("PatrocinadorAtual");
                OnPropertyChanged("Arquivo");
                OnPropertyChanged("Flyer");
            }
        }

        void IsVisibleButtons()
        {
            // The buttons can show when the event's tipoconvidado is none of the listed codes, or
            // when the event's codigocota equals this sponsor's. Otherwise Arquivo and Flyer keep
            // their false default.
            if ((EventoAtual.tipoconvidado != 1010 && EventoAtual.tipoconvidado != 1137 && EventoAtual.tipoconvidado != 1510 && EventoAtual.tipoconvidado != 1511 && EventoAtual.tipoconvidado != 1593 && EventoAtual.tipoconvidado != 1594)
                || EventoAtual.codigocota == PatrocinadorAtual.codigocota)
            {
                Arquivo = !string.IsNullOrEmpty(PatrocinadorAtual.arquivo);
                Flyer = !string.IsNullOrEmpty(PatrocinadorAtual.flyer);
            }

        }
        async Task ShowArquivoPdf(string arquivo)
        {
            // Opening the PDF needs a connection; without one, an alert is shown and no page is
            // pushed.
            if (await ConnectionsService.VerifyConnect())
            {
                LoadingValues = true;
                await PushAsyncModal<PdfViewModel>(arquivo);
                LoadingValues = false;
            }
            else
            {
                await DisplayAlertApp("Aviso", "Não é possivel abrir o arquivo. Verifique sua conexão e tente novamente.", "Ok");
            }

        }

        async Task Fechar()
        {
            // Clears IsClosing before popping so that repeated taps cannot pop twice. It pops only
            // when a modal is open.
            if (IsClosing && Navigation != null && Navigation.ModalStack.Count > 0)
            {
                IsClosing = false;
                await Navigation.PopModalAsync();
            }
        }
        #endregion
    }
}
