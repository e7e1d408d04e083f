/*
 * Shows a document URL in a web view and lets the user share or close it. The constructor marks
 * the page as loading and, except on iOS, wraps .pdf links in a hosted PDF.js viewer page. The
 * Navigated command clears the loading flag. Share runs only while not loading; once storage
 * permission is granted it downloads the file, saves it locally and opens the share sheet.
 */
using System;
using System.IO;
using System.Windows.Input;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    class PdfViewModel : BaseViewModel
    {
        byte[] pdfByteArray;
        string pdfUrl;

        public ICommand ShareCommand => new Command(async () => await Share());
        public ICommand FecharCommand => new Command(async () => await Fechar());
        public ICommand NavigatedCommand => new Command(Navigated);

        public bool isloading;
        public string url;

        public bool IsLoading
        {
            get => isloading;
            set => SetProperty(ref isloading, value);
        }

        public string Url
        {
            get => url;
            set => SetProperty(ref url, value);
        }

        public PdfViewModel(string url)
        {
            IsLoading = true;
            pdfUrl = url;
            // On iOS, and for other file types, the URL is shown as it is; elsewhere the PDF
            // address is passed as the viewer's file parameter.
            if (Path.GetExtension(pdfUrl) == ".pdf" && Device.RuntimePlatform != "iOS")
            {
                Url = $"https://www.pdfviewer.example/library/pdfjs/web/viewer.html?file={pdfUrl}";
            }
            else
            {
                Url = pdfUrl;
            }

        }

        async System.Threading.Tasks.Task Share()
        {
            // IsLoading also serves as the busy flag, so sharing is ignored until navigation
            // completes and while a share is running.
            if (IsLoading == false)
            {
                IsLoading = true;
                try
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (status != PermissionStatus.Granted)
                    {
                        // The status is taken from the request result only when it holds a storage
                        // entry; otherwise the checked status stays.
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                        if (results.ContainsKey(Permission.Storage))
                            status = results[Permission.Storage];
                    }
                    if (status == PermissionStatus.Granted)
                    {
                        pdfByteArray = await HubService.GetFileByteArray(pdfUrl);
                        // A null download ends without sharing or an alert.
                        if (pdfByteArray != null)
                        {
                            // The saved file is named after the part of the URL following its last
                            // slash.
                            var filePath = serviceBackup.SaveFile(pdfByteArray, Path.GetFileName(pdfUrl));
                            ExperimentalFeatures.Enable(ExperimentalFeatures.ShareFileRequest);
                            await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                            {
                                File = new ShareFile(filePath)
                            });
                        }
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        await DisplayAlertApp("Aviso", "Permissão negada. Não é possível continuar.", "OK");
                    }
                }
                catch (Exception)
                {
                    await DisplayAlertApp("Aviso", "Não foi possível compartilhar o arquivo.", "OK");
                }
                IsLoading = false;
            }
        }

        async System.Threading.Tasks.Task Fechar()
        {
            await Navigation.PopModalAsync();
        }

        void Navigated()
        {
            // Clears the loading state set in the constructor, which is also what lets Share run.
            IsLoading = false;
        }
    }
}
