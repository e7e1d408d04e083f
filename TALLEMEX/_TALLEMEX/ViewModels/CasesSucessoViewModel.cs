/*
 * Loads success-case articles for the current event into a bindable list and opens each one either
 * as a PDF or as a detail page. LoadAsync fetches the cases from the hub and falls back to the
 * last local backup when the fetch returns nothing. It replaces the list only when the contents
 * differ or the list is empty, and inserts one placeholder item when nothing is available.
 * ShowPdfCommand passes a tapped item to ShowPdf, which checks connectivity before opening a PDF.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.UI;
using _TALLEMEX.View;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class CasesSucessoViewModel : BaseViewModel
    {
        private string descTitle;
        /// <summary>
        /// A new Command is built each time this property is read, and the item given as the
        /// command parameter is passed to ShowPdf.
        /// </summary>
        public ICommand ShowPdfCommand => new Command<DataMateria>(async materia => await ShowPdf(materia));

        public string DescTitle
        {
            get => descTitle;
            set => SetProperty(ref descTitle, value);
        }

        private async Task ShowPdf(DataMateria materia)
        {
            // A null item does nothing. PDF items need a live connection before the PDF modal is
            // pushed, while other items open the detail page without any check.
            if (materia != null)
                if (materia.materiacompdf)
                {
                    var connection = await ConnectionsService.VerifyConnect();
                    if (connection)
                        await PushAsyncModal<PdfViewModel>(materia.pdf);
                    else
                        await DisplayAlertApp("Aviso", "Não é possivel abrir o arquivo. Verifique sua conexão e tente novamente.", "Ok");
                }
                else
                {
                    await PushAsync<NoticiasDetailViewModel>(materia);
                }
        }

        public ObservableCollection<DataMateria> CasesEvento { get; set; } = new ObservableCollection<DataMateria>();

        public override async Task LoadAsync()
        {
            LoadingValues = true;
            var cases = await HubService.GetCasesSucessoAsync("cases");
            // An empty hub result is treated like a failed fetch, so the backup stored under
            // "cases" is read instead.
            if (cases.Count() == 0)
                cases = serviceBackup.ReadLastBackup<DataMateria>(true, "cases");
            // The collection instance is replaced rather than cleared, which is why
            // OnPropertyChanged is raised by hand below.
            if (!cases.SequenceEqual(CasesEvento) || CasesEvento.Count == 0)
            {
                CasesEvento = new ObservableCollection<DataMateria>(cases);
                // The placeholder keeps the list from being blank when neither the hub nor the
                // backup has any cases.
                if (CasesEvento.Count == 0)
                    CasesEvento.Add(new DataMateria { titulomateria = "Nenhum Case cadastrado.", chamadamateria = "Ops! Aparentemente o evento atual não carregou nenhum case ainda. Verifique sua conexão ou tente mais tarde.", imagem = "generica.png" });
                // The title comes from the backed-up event flagged as current; if several are
                // flagged, the last one wins.
                foreach (var e in serviceBackup.ReadLastBackup<Eventos>(true, string.Empty))
                    if (e.eventoatual)
                        DescTitle = $"Cases de sucesso do {e.nomeevento}".ToUpper();
                OnPropertyChanged("CasesEvento");
            }
            LoadingValues = false;
        }
    }
}
