/*
 * Shows an event's certificate as a PDF and lets the user share it. The view model is built either
 * from an event, whose certificate address GetLinkMobile derives, or from a ready file address.
 * LoadAsync sets IsLoading and fills Url if it is empty. On Android it also downloads the bytes
 * into pdfByteArray and wraps them in PdfWebViewSource. Share reuses those bytes on Android and
 * downloads them again elsewhere, then saves them to a file and opens the share sheet. IsLoading
 * is cleared by NavigatedCommand or at the end of Share, and while it is set, Share does nothing.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Essentials;

using _TALLEMEX.Models;

using System.IO;
using System.Security.Cryptography;
using System.Text;
using _TALLEMEX.UI.Controls;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace _TALLEMEX.ViewModels
{
    public class CertificadoDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by the event constructor, and read by GetLinkMobile and Share for the guest
        /// code, email and event code.
        /// </summary>
        public Eventos EventoAtual;

        /// <summary>
        /// Filled by LoadAsync on Android and by Share on other platforms, so Share on Android
        /// depends on LoadAsync having run first.
        /// </summary>
        private byte[] pdfByteArray;

        public bool isloading;
        public bool IsLoading
        {
            get
            {
                return isloading;
            }
            set
            {
                SetProperty(ref isloading, value);
            }
        }

        public string url;
        public string Url
        {
            get => url; 
            set => SetProperty(ref url, value);
        }

        public PdfWebViewSource pdfwebviewsource;
        public PdfWebViewSource PdfWebViewSource
        {
            get
            {
                return pdfwebviewsource;
            }
            set
            {
                SetProperty(ref pdfwebviewsource, value);
            }
        }

        /// <summary>
        /// Each read of these properties creates a new Command instance.
        /// </summary>
        public ICommand ShareCommand => new Command(async () => await Share());
        public ICommand FecharCommand => new Command(async () => await Fechar());
        public ICommand NavigatedCommand => new Command(Navigated);

        public CertificadoDetailViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
        }

        /// <summary>
        /// Used when the certificate address is already known, so LoadAsync skips GetLinkMobile.
        /// </summary>
        public CertificadoDetailViewModel(string arquivo)
        {
            Url = arquivo;
        }

        public override async Task LoadAsync()
        {
            IsLoading = true;

            if (string.IsNullOrEmpty(Url))
                Url = GetLinkMobile();

            // Only Android downloads at load time, because the PdfWebViewSource shown to the user
            // is built from raw bytes.
            if (Device.RuntimePlatform == "Android")
            {
                pdfByteArray = await HubService.GetFileByteArray(Url);
                if (pdfByteArray != null)
                {
                    PdfWebViewSource = new PdfWebViewSource(pdfByteArray);
                }
                else
                {
                    // A null byte array is treated as an unavailable certificate, and
                    // PdfWebViewSource keeps its previous value.
                    await DisplayAlertApp("Aviso", "Certificado indisponível no momento.", "Ok");
                }
            }
        }

        /// <summary>
        /// Builds an automatic-login link whose last segment, after login, points to the
        /// certificate export page.
        /// </summary>
        public string GetLinkMobile()
        {
            string UrlBase = Environment.GetEnvironmentVariable("TALLEMEX_WEB") ?? "https://app.tallemex.example/";

            string urlAutenticacao;
            string cHex = UrlBase + "eventos/exportarcertificado/";
            // The export address is Base64-encoded so it can sit as a single path segment after
            // lasturl.
            string base64Encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(cHex));
            using (MD5 md5Hash = MD5.Create())
            {
                // The password token is hashed twice. For guest code 42, the first hash is taken
                // over the fixed prefix followed by "42". The second is taken over the user's
                // email followed by that 32-character hex result.
                urlAutenticacao = GetMd5Hash(md5Hash, "YOUR_SALT_HERE|" + EventoAtual.codigoconvidado.ToString());
                urlAutenticacao = GetMd5Hash(md5Hash, EventoAtual.emailusuario + urlAutenticacao);
            }

            return string.Format("{0}index/loginautomatico/codconv/{1}/emailconv/{2}/senconv/{3}/lasturl/{4}",
                                    UrlBase,
                                    EventoAtual.codigoconvidado,
                                    EventoAtual.emailusuario,
                                    urlAutenticacao,
                                    base64Encoded);
        }
        static string GetMd5Hash(MD5 md5Hash, string input)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Format x2 writes each byte as two lowercase hex digits, so 10 becomes "0a". The
                // 16-byte MD5 digest therefore always gives 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }


        private async Task Share()
        {
            // Stops a second tap from starting a parallel share while one is running.
            if (IsLoading)
                return;

            IsLoading = true;

            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                // An Unknown status is treated like Granted, so the share is still attempted when
                // permission state can't be determined.
                if (status == PermissionStatus.Granted || status == PermissionStatus.Unknown)
                {
                    if (Device.RuntimePlatform != "Android")
                        pdfByteArray = await HubService.GetFileByteArray(Url);

                    if (pdfByteArray != null)
                    {
                        // The saved file is named after the event code, for example
                        // "17_Certificado.pdf".
                        var fileName = serviceBackup.SaveFile(pdfByteArray, EventoAtual.codigoevento.ToString() + "_Certificado.pdf");

                        await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                        {
                            File = new ShareFile(fileName)
                        });
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await DisplayAlertApp("Aviso", "Permissão negada. Não é possível continuar.", "OK");
                }
            }
            catch (System.Exception)
            {
                // Any failure while checking permissions, downloading, saving or sharing ends up
                // here with a generic message.
                await DisplayAlertApp("Aviso", "Não foi possível compartilhar o certificado.", "OK");
            }

            // Placed after the try/catch, so IsLoading is cleared on success and on failure alike.
            IsLoading = false;
        }
		
        private async Task Fechar()
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Clears the loading flag that LoadAsync set.
        /// </summary>
        void Navigated()
        {
            IsLoading = false;
        }
    }
}
