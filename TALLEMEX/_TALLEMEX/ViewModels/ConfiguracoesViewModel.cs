/*
 * Backs the settings screen that shows the user's card: personal data, two card colours taken from
 * a comma-separated hex pair, a profile image and the installed app version. The constructor seeds
 * UserDetails from the local backup. LoadAsync then calls CarregarCartao, which refreshes the data
 * from the hub, falls back to the backup, and finally builds a placeholder from the saved login.
 * Taking or picking a photo first checks and requests camera, storage and media permissions
 * through the Permissions plugin. The image stream is then passed to SendPostData, which uploads
 * it through HubService and reports the result. LoadingValues is raised when loading or uploading
 * starts and cleared when it ends.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.UI;
using _TALLEMEX.UI.Util;
using _TALLEMEX.View;
using Plugin.Connectivity;
using Plugin.LatestVersion;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class ConfiguracoesViewModel : BaseViewModel
    {
        private DadosPessoais userDetails;
        private string collorCardL;
        private string collorCardR;
        private bool acompanhante = true;

        /// <summary>
        /// Login kept from construction. A codigousuario of 0 turns Acompanhante off and stops
        /// ExecuteCameraTakePicture from opening the image popup.
        /// </summary>
        private Login Login;
        public DadosPessoais UserDetails
        {
            get => userDetails;
            set => SetProperty(ref userDetails, value);
        }
        public string CollorCardL
        {
            get => collorCardL;
            set => SetProperty(ref collorCardL, value);
        }
        public string CollorCardR
        {
            get => collorCardR;
            set => SetProperty(ref collorCardR, value);
        }

        public bool Acompanhante
        {
            get => acompanhante;
            set => SetProperty(ref acompanhante, value);
        }

        public int PontosFraterno { get; set; }
        public string InstalledVersionNumber { get; set; }

        /// <summary>
        /// Enables the settings button when the master pane is a MasterPage. LoadingValues stays
        /// true from here until LoadAsync finishes loading the card.
        /// </summary>
        public ConfiguracoesViewModel(MasterDetailPage master, Login login, int pontosfraterno)
        {
            Login = login;
            LoadingValues = true;
            if (master.Master is MasterPage masterMenu)
                masterMenu.botaoConfig.IsEnabled = true;
            if (login.codigousuario == 0)
            {
                Acompanhante = false;
            }

            UserDetails = serviceBackup.ReadLastBackup<DadosPessoais>();
            PontosFraterno = pontosfraterno;
            // On Android the version label gets a "0." prefix, so an installed version "2.3" shows
            // as the translated "Versão" followed by "0.2.3".
            if (Device.RuntimePlatform == "Android")
                InstalledVersionNumber = $"{TranslateString.TranslateText("Versão")} 0.{CrossLatestVersion.Current.InstalledVersionNumber}";
            else
                InstalledVersionNumber = $"{TranslateString.TranslateText("Versão")} {CrossLatestVersion.Current.InstalledVersionNumber}";
        }

        public async Task CarregarCartao()
        {
            LoadingValues = true;
            // Hub data replaces UserDetails only when it carries a card colour; otherwise the
            // value seeded from the backup is kept.
            var thread = await HubService.GetDadosPessoaisAsync();
            // A null hub result falls back to the backed-up personal data.
            if (thread == null)
                thread = serviceBackup.ReadLastBackup<DadosPessoais>();
            if (!string.IsNullOrEmpty(thread.cartaocor))
                UserDetails = thread;
            // When no source supplies a card colour, a placeholder card is built from the
            // backed-up login's email. This happens only if that login has an email; otherwise
            // UserDetails is left as it is.
            if (UserDetails == null || string.IsNullOrEmpty(UserDetails.cartaocor))
            {
                var loginBackup = serviceBackup.ReadLastBackup<Login>();
                if (loginBackup != null && !string.IsNullOrEmpty(loginBackup.emailusuario))
                    UserDetails = new DadosPessoais()
                    {
                        caminhoimagem = "CIO.png",
                        cargousuario = "Nenhum Dado encontrado",
                        cartaocor = "ff0000,000000",
                        nomecracha = loginBackup.emailusuario,
                        nomeusuario = loginBackup.emailusuario,
                        codigousuario = loginBackup.codigousuario,
                        emailusuario = loginBackup.emailusuario,
                        empresausuario = "fenbeLia",
                        nivelcargousuario = 1108,
                        telefoneusuario = "55 (00) 0000-0000",
                        nivelcargousuarionome = "Convidado",
                        segmentoempresanome = "fenbeLia",
                        cependereco = "00.000-000",
                        nomelogradouro = "Endereço da rua",
                        numerologradouro = "000",
                        complementologradouro = "compremento",
                        cidadelogradouro = "Cidade",
                        estadologradouro = 0,
                        estadologradouronome = "Estado"
                    };
            }
            // cartaocor holds two comma-separated entries: the second becomes the left colour and
            // the first the right colour. The regex adds "#" only to an entry of exactly six hex
            // digits, so "ff0000,000000" gives CollorCardR "#ff0000" and CollorCardL "#000000".
            // Other entries pass through unchanged.
            CollorCardL = System.Text.RegularExpressions.Regex.Replace(
                UserDetails.cartaocor.Split(',')[1], @"^([0-9a-fA-F]{6})$", @"#$1");
            CollorCardR = System.Text.RegularExpressions.Regex.Replace(
                UserDetails.cartaocor.Split(',')[0], @"^([0-9a-fA-F]{6})$", @"#$1");
            // Only the right colour is checked. If it has fewer than six characters once "#" is
            // removed (for example "fff"), both colours reset to "#FF0000" and "#000000".
            if (CollorCardR.Replace("#", "").Length < 6)
            {
                CollorCardR = "#FF0000";
                CollorCardL = "#000000";
            }
            // A missing image is filled with a bundled file chosen by guest type: "cxo" gets
            // CIO.png and any other type gets Pat.png.
            if (string.IsNullOrEmpty(UserDetails.img))
            {
                if (UserDetails.tipoconvidado == "cxo")
                {
                    UserDetails.img = "CIO.png";
                }
                else
                {
                    UserDetails.img = "Pat.png";
                }
            }
        }

        /// <summary>
        /// A new Command is created on every read, and its CanExecute follows IsEnabled.
        /// </summary>
        public ICommand GetUserImage => new Command(async () => await ExecuteCameraTakePicture(), () => IsEnabled);

        public override async Task LoadAsync()
        {
            // The bar colour comes from the GrayBarCollorDefault application resource, prefixed
            // with "#".
            EventColor = "#" + ((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex();
            await CarregarCartao();
            // This is where the LoadingValues flag set in the constructor is cleared, after the
            // card has loaded.
            LoadingValues = false;
        }

        public async Task ExecuteCameraTakePicture()
        {
            // Users with code 0 get no popup. The popup page receives the current UserDetails.
            if (Login.codigousuario != 0)
            {
                await GetMaster().Detail.Navigation.PushPopupAsync(new CustomizedImageUserSelectionPage(UserDetails), true);
            }
            LoadingValues = false;
        }

        public async Task TakePhoto()
        {
            // The media plugin must be initialized before camera availability and photo support
            // are queried.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlertApp("Aviso", "Nenhuma camera detectada.", "Ok");
                return;
            }

            // All three permissions are checked first, and the photo is taken straight away only
            // when camera, storage and media library are all granted.
            var statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            var statusLibrary = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.MediaLibrary);

            if (statusCamera == PermissionStatus.Granted && statusStorage == PermissionStatus.Granted && statusLibrary == PermissionStatus.Granted)
            {
                await CrossMedia.Current.Initialize();
                try
                {
                    // The photo is saved to the album under a unique name built from a new GUID,
                    // with the front camera as the default.
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        SaveToAlbum = true,
                        Directory = "fenbeLia",
                        Name = "MyFace_" + Guid.NewGuid().ToString() + ".jpg",
                        DefaultCamera = CameraDevice.Front
                    });

                    // When no file comes back, nothing is uploaded.
                    if (file != null)
                    {
                        // Both the media file and its stream are disposed once the upload
                        // finishes.
                        using (file)
                        using (Stream stream = file.GetStream())
                        {
                            await SendPostData(stream);
                        }
                    }

                }
                catch (MediaPermissionException)
                {
                    // Accepting requests the camera permission and opens the app settings.
                    // Declining reloads the card through LoadAsync and returns.
                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera e suas imagens.", "Permitir", "Voltar"))
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    else
                    {
                        await LoadAsync();
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any other failure during capture or upload only shows a generic retry alert.
                    await DisplayAlertApp("Aviso", "Não foi possivel carregar sua imagem, tente novamente!", "OK");
                }
            }
            else
            {
                // Each missing permission is prompted in turn: camera, then storage, then media
                // library. Choosing "Voltar" at any prompt returns at once, skipping the remaining
                // prompts and the capture.
                bool resultPermission;
                if (statusCamera != PermissionStatus.Granted)
                {
                    resultPermission = false;
                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar"))
                    {
                        // resultPermission becomes true when the request result still reports the
                        // camera as not granted. In that case the app settings are opened so the
                        // user can grant it by hand.
                        foreach (var keyValuePair in await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera))
                            if (keyValuePair.Key == Permission.Camera)
                                if (keyValuePair.Value != PermissionStatus.Granted)
                                {
                                    resultPermission = true;
                                }
                        if (resultPermission)
                        {
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // Same prompt, request and settings sequence as for the camera, applied to
                // storage.
                if (statusStorage != PermissionStatus.Granted)
                {
                    resultPermission = false;
                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua pasta de fotos.", "Permitir", "Voltar"))
                    {
                        foreach (var keyValuePair in await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage))
                            if (keyValuePair.Key == Permission.Storage)
                                if (keyValuePair.Value != PermissionStatus.Granted)
                                {
                                    resultPermission = true;
                                }
                        if (resultPermission)
                        {
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // Same sequence again for the media library.
                if (statusLibrary != PermissionStatus.Granted)
                {
                    resultPermission = false;
                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua pasta de fotos.", "Permitir", "Voltar"))
                    {
                        foreach (var keyValuePair in await CrossPermissions.Current.RequestPermissionsAsync(Permission.MediaLibrary))
                            if (keyValuePair.Key == Permission.MediaLibrary)
                                if (keyValuePair.Value != PermissionStatus.Granted)
                                {
                                    resultPermission = true;
                                }
                        if (resultPermission)
                        {
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // The statuses are read again after the prompts, and a photo is taken only if all
                // three permissions are now granted.
                statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                statusLibrary = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.MediaLibrary);
                if (statusCamera == PermissionStatus.Granted && statusStorage == PermissionStatus.Granted && statusLibrary == PermissionStatus.Granted)
                {
                    await CrossMedia.Current.Initialize();
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        SaveToAlbum = true,
                        Directory = "fenbeLia",
                        Name = "MyFace_" + Guid.NewGuid().ToString() + ".jpg",
                        DefaultCamera = CameraDevice.Front
                    });

                    if (file != null)
                    {
                        using (file)
                        using (Stream stream = file.GetStream())
                        {
                            await SendPostData(stream);
                        }
                    }
                }
            }
            LoadingValues = false;
        }

        private async Task PickPhoto()
        {
            // Picking needs only storage. The status is replaced by the request result when that
            // result contains a Storage entry.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                if (result.ContainsKey(Permission.Storage))
                    status = result[Permission.Storage];
            }

            // Any status other than Denied, including Unknown or Restricted, goes straight to the
            // picker.
            if (status != PermissionStatus.Denied)
            {
                var file = await CrossMedia.Current.PickPhotoAsync();
                if (file != null)
                {
                    using (file)
                    using (var stream = file.GetStream())
                    {
                        await SendPostData(stream);
                    }
                }
            }
            else
            {
                if (status == PermissionStatus.Denied)
                {
                    var resultPermission = false;
                    // The user is asked again. Accepting re-requests storage and opens the
                    // settings if it is still not granted; declining returns without picking.
                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar"))
                    {

                        foreach (var keyValuePair in await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage))
                            if (keyValuePair.Key == Permission.Storage)
                                if (keyValuePair.Value != PermissionStatus.Granted)
                                {
                                    resultPermission = true;
                                }
                        if (resultPermission)
                        {
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // Storage is re-checked after the prompt, and the picker opens only if the
                // permission is no longer denied.
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Denied)
                {
                    var file = await CrossMedia.Current.PickPhotoAsync();
                    if (file != null)
                    {
                        using (file)
                        using (var stream = file.GetStream())
                        {
                            await SendPostData(stream);
                        }
                    }
                }
            }
            LoadingValues = false;
        }

        /// <summary>
        /// Uploads the image stream for UserDetails.codigopessoa, with empty strings for the other
        /// arguments. A null stream uploads nothing but still toggles LoadingValues.
        /// </summary>
        private async Task SendPostData(Stream stream)
        {
            LoadingValues = true;
            if (stream != null)
            {
                var success = await HubService.PostMeusDadosAsync("", UserDetails.codigopessoa, stream, "", "");
                if (success)
                {
                    await DisplayAlertApp("Aviso", "Sua imagem foi carregada com sucesso!", "OK");
                }
                else
                {
                    await DisplayAlertApp("Aviso", $"Não foi possivel carregar sua imagem, tente novamente!", "OK");
                }
            }
            // The flag is cleared whether the upload succeeded or failed.
            LoadingValues = false;
        }
    }
}
