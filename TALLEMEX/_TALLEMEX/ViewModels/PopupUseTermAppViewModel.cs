/*
 * Loads the terms-of-use PDF for the selected app language into a popup. ShowArquivoPdf builds the
 * document URL from the API base endpoint and the language marked as selected in the stored
 * language backup. On Android it downloads the bytes into a PdfWebViewSource, while other
 * platforms are left with only Url. LoadAsync runs it once, and the popup command runs it again
 * before flipping VisibleTerm.
 */
using _TALLEMEX.Service;
using FFImageLoading.Transformations;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.Models;


namespace _TALLEMEX.ViewModels
{
    public class PopupUseTermAppViewModel : BaseViewModel
    {
        byte[] pdfByteArray;

        public bool isloading;
        public bool visibleTerm;
        public string acceptTerm;
        public string url;
        public PdfWebViewSource pdfwebviewsource;

        public bool IsLoading
        {
            get => isloading;
            set => SetProperty(ref isloading, value);
        }

        public bool VisibleTerm
        {
            get => visibleTerm;
            set => SetProperty(ref visibleTerm, value);
        }

        public string AcceptTerm
        {
            get => acceptTerm;
            set => SetProperty(ref acceptTerm, value);
        }

        public string Url
        {
            get => url;
            set => SetProperty(ref url, value);
        }

        public PdfWebViewSource PdfWebViewSource
        {
            get => pdfwebviewsource;
            set => SetProperty(ref pdfwebviewsource, value);
        }

        /// <summary>
        /// Reloads the document before toggling visibility, and can execute only while IsEnabled is
        /// true.
        /// </summary>
        public ICommand ShowArquivoUserTermPage => new Command(async () =>
        {
            await ShowArquivoPdf();
            VisibleTerm = VisibleTerm ? false : true;
        }, () => IsEnabled);

        private async Task ShowArquivoPdf()
        {
            Constants constant = new Constants();

            var LanguageSelectionApp = serviceBackup.ReadLastBackup<LanguageSelecionApp>(true);
            // Removing 'api/' from the base endpoint leaves the server root, to which the term
            // path and the language code are added; language 'en' yields a file named
            // UserTerm-en.pdf.
            Url = constant.BaseEndpoint.Replace("api/", "") + "public/resources/images/userterm/UserTerm-" + LanguageSelectionApp.FirstOrDefault(x => x.IsSelected).LanguageSelected+ ".pdf";

            LoadingValues = true;

            // Only Android turns the bytes into a PdfWebViewSource; on other platforms nothing is
            // downloaded and the view relies on Url.
            if (Device.RuntimePlatform == "Android")
            {
                pdfByteArray = await HubService.GetFileByteArray(Url);
                // A null result is retried once with the same URL before the unavailability alert.
                if (pdfByteArray == null)
                {
                    Url = constant.BaseEndpoint.Replace("api/", "") + "public/resources/images/userterm/UserTerm-" + LanguageSelectionApp.FirstOrDefault(x => x.IsSelected).LanguageSelected + ".pdf";
                    pdfByteArray = await HubService.GetFileByteArray(Url);
                }
                if (pdfByteArray != null)
                {
                    PdfWebViewSource = new PdfWebViewSource(pdfByteArray);
                }
                else
                {
                    await DisplayAlertApp("Aviso", "Termo de uso indisponível no momento.", "Ok");
                }
            }
            // The accept label is set on every platform, whether or not a download succeeded.
            AcceptTerm = TranslateString.TranslateText("AcceptTermUse");

            LoadingValues = false;
        }

        public override async Task LoadAsync()
        {
            await ShowArquivoPdf();
        }
        public PopupUseTermAppViewModel()
        {
        }
    }
}
