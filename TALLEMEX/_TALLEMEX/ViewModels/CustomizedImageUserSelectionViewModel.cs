/*
 * Lets the user replace their profile image with a camera shot or a gallery photo, uploads it for
 * the current person and refreshes what the visible page shows. The two commands built in the
 * constructor lead into PickPhotoCamera, which captures from the camera, and TakePhotoGalery,
 * which picks from the gallery. Each first settles camera and storage permissions, prompting and
 * opening the app settings when they are refused. The resulting stream goes through SendPostData,
 * which posts it to HubService under Userdate's codigopessoa and reloads the top page's view
 * model. LoadingValues is shared by all three methods and is cleared on most exits.
 */
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.IO;
using Xamarin.Forms;
using _TALLEMEX.View;

namespace _TALLEMEX.ViewModels
{
    public class CustomizedImageUserSelectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Person whose image is replaced; SendPostData reads its codigopessoa, and a successful
        /// refetch overwrites it so that img holds the server copy.
        /// </summary>
        DadosPessoais userdate;
        public DadosPessoais Userdate { get { return userdate; } set { SetProperty(ref userdate, value); } }

        /// <summary>
        /// The data passed in must be non-null before any upload, because SendPostData dereferences
        /// it without a check.
        /// </summary>
        public CustomizedImageUserSelectionViewModel(DadosPessoais userdate)
        {
            Userdate = userdate;
            // The backing fields are still null here, so both commands are always created new.
            // ExecutePickPhoto runs the camera flow and ExecuteTakePhoto runs the gallery flow,
            // and each is enabled by IsEnabled.
            ExecutePickPhoto = executePickPhoto ?? (executePickPhoto = new Command(async () => await PickPhotoCamera(), () => IsEnabled));
            ExecuteTakePhoto = executeTakePhoto ?? (executeTakePhoto = new Command(async () => await TakePhotoGalery(), () => IsEnabled));
        }

        public async Task PickPhotoCamera()
        {
            await CrossMedia.Current.Initialize();

            // Exits before any permission check when there is no usable camera, and LoadingValues
            // is left as it was.
            if (!(CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported))
            {
                await DisplayAlertApp("Aviso", "Nenhuma camera detectada.", "Ok");
                return;
            }
            // Both statuses are read before any prompt, so the fast path below runs only when
            // camera and storage are already granted.
            var statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (statusCamera == PermissionStatus.Granted && statusStorage == PermissionStatus.Granted)
            {
                await CrossMedia.Current.Initialize();
                var service = DependencyService.Get<IConnectFileService>();
                try
                {
                    // Front camera with cropping allowed. The photo is also saved to the album in
                    // the named directory, and the GUID keeps each file name distinct.
                    var mediaOptions = new StoreCameraMediaOptions()
                    {
                        SaveToAlbum = true,
                        Directory = "fenbeLia",
                        Name = "MyFace_" + Guid.NewGuid() + ".jpg",
                        DefaultCamera = CameraDevice.Front,
                        AllowCropping = true,
                    };

                    var result = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

                    var master = GetMaster();

                    // A null result means the user cancelled the capture, so nothing is uploaded.
                    if (result != null)
                    {
                        using (result)
                        using (Stream stream = result.GetStream())
                        if (stream != null)
                        {

                            // Uploads first and reloads the top page's view model, so the preview
                            // work below happens after the server has the image.
                            await SendPostData(stream);

                            if (Xamarin.Forms.ImageSource.FromStream(() => stream) is ImageSource imageSource)
                            {
                                var configPage = master.Detail.Navigation.NavigationStack.LastOrDefault() as ConfigVisitCardPage;

                                if (configPage != null)
                                {
                                    // The preview is taken from a fresh server read of the
                                    // person's data, not from the local stream, and it only runs
                                    // when VerifyConnect reports a connection.
                                    if (await ConnectionsService.VerifyConnect())
                                    {
                                        Userdate = await HubService.GetDadosPessoaisAsync();

                                        if (Userdate != null)
                                        {
                                            configPage.ImgUser.Source = Userdate.img;
                                        }
                                    }
                                }
                            }

                            result.Dispose();
                        }
                    }
                }
                catch (MediaPermissionException)
                {
                    // The media plugin reported missing permission. Accepting requests camera
                    // access and sends the user to the app settings; declining reloads this view
                    // model and leaves.
                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera e suas imagens.", "Permitir", "Voltar"))
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                        LoadingValues = false;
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
                    // Any other failure during capture or upload ends up as one generic retry
                    // message.
                    await DisplayAlertApp("Aviso", "Não foi possivel carregar sua imagem, tente novamente!", "OK");
                }
            }
            else
            {
                // Camera and storage are handled one after the other. Declining either prompt
                // stops the whole flow, while a request that is still denied opens the app
                // settings and moves on to the next check.
                if (statusCamera != PermissionStatus.Granted)
                {
                    bool resultPermission = false;

                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar"))
                    {
                        // The request result is scanned for a camera entry that is not granted,
                        // and only that case opens the app settings.
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                        foreach (var r in results)
                        {
                            if ((r.Key == Permission.Camera) && (r.Value != PermissionStatus.Granted))
                            {
                                resultPermission = true;
                            }
                        }
                        if (resultPermission)
                        {
                            LoadingValues = false;
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                    else
                    {
                        LoadingValues = false;
                        return;
                    }
                }
                // Same handling as for the camera, now applied to storage permission.
                if (statusStorage != PermissionStatus.Granted)
                {
                    bool resultPermission = false;

                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua pasta de fotos.", "Permitir", "Voltar"))
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                        foreach (var r in results)
                        {
                            if ((r.Key == Permission.Storage) && (r.Value != PermissionStatus.Granted))
                            {
                                resultPermission = true;
                            }
                        }
                        if (resultPermission)
                        {
                            LoadingValues = false;
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                    else
                    {
                        LoadingValues = false;
                        return;
                    }
                }

                // Rereads both statuses, since the requests or the settings visit may have changed
                // them. Capture is retried only if both are now granted; otherwise the method
                // falls through to clear LoadingValues.
                statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (statusCamera == PermissionStatus.Granted && statusStorage == PermissionStatus.Granted)
                {
                    await CrossMedia.Current.Initialize();
                    var service = DependencyService.Get<IConnectFileService>();
                    try
                    {
                        // Same options as the fast path, except that automatic rotation is turned
                        // off.
                        var mediaOptions = new StoreCameraMediaOptions()
                        {
                            SaveToAlbum = true,
                            Directory = "fenbeLia",
                            Name = "MyFace_" + Guid.NewGuid() + ".jpg",
                            DefaultCamera = CameraDevice.Front,
                            AllowCropping = true,
                            RotateImage = false
                        };

                        var result = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

                        var master = GetMaster();

                        if (result != null)
                        {
                            using (result)
                            using (Stream stream = result.GetStream())
                            if (stream != null)
                            {

                                await SendPostData(stream);

                                // On this path the preview comes straight from the saved file
                                // path, without a server refetch.
                                if (Xamarin.Forms.ImageSource.FromFile(result.Path) is ImageSource imageSource)
                                {
                                    var configPage = master.Detail.Navigation.NavigationStack.LastOrDefault() as ConfigVisitCardPage;

                                    if (configPage != null)
                                        configPage.ImgUser.Source = imageSource;
                                }

                                result.Dispose();
                            }
                        }
                    }
                    catch
                    {
                        LoadingValues = false;
                        await DisplayAlertApp("Aviso", "Não foi possivel carregar sua imagem, tente novamente!", "OK");
                        return;
                    }
                }
            }
            LoadingValues = false;
        }

        /// <summary>
        /// Backing fields are read only in the constructor's null-coalescing assignments.
        /// </summary>
        ICommand executeTakePhoto;
        public ICommand ExecuteTakePhoto { get; }

        ICommand executePickPhoto;
        public ICommand ExecutePickPhoto { get; }

        /// <summary>
        /// Picks a gallery photo and uploads it. Storage permission is requested at most twice, and
        /// the app settings are opened when the second request is still denied.
        /// </summary>
        public async Task TakePhotoGalery()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != PermissionStatus.Granted)
                {
                    // One silent request is made first; its answer replaces status only when the
                    // result contains a storage entry.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    //Best practice to always check that the key exists
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }
                if (status == PermissionStatus.Granted)
                {
                    // A null result means the picker was cancelled.
                    var results = await CrossMedia.Current.PickPhotoAsync();

                    var master = GetMaster();

                    if (results != null)
                    {
                        Stream stream = results.GetStream();

                        await SendPostData(stream);

                        // As in the camera flow, the visible image is replaced by a server refetch
                        // of the person's data, and only when a connection is confirmed.
                        if (Xamarin.Forms.ImageSource.FromStream(() => stream) is ImageSource imageSource)
                        {
                            var configPage = master.Detail.Navigation.NavigationStack.LastOrDefault() as ConfigVisitCardPage;

                            if (configPage != null)
                            {
                                if (await ConnectionsService.VerifyConnect())
                                {
                                    Userdate = await HubService.GetDadosPessoaisAsync();

                                    if (Userdate != null)
                                    {
                                        configPage.ImgUser.Source = Userdate.img;
                                    }
                                }
                            }
                        }

                        // The stream and the media file are disposed by hand here because this
                        // method uses no using blocks.
                        stream.Dispose();
                        results.Dispose();
                    }
                }
                else
                {
                    bool resultPermission = false;

                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar"))
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                        foreach (var r in results)
                        {
                            if ((r.Key == Permission.Storage) && (r.Value != PermissionStatus.Granted))
                            {
                                resultPermission = true;
                            }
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
                    // Checks again after the prompt or settings visit and picks only when access
                    // is now granted.
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (status == PermissionStatus.Granted)
                    {
                        var results = await CrossMedia.Current.PickPhotoAsync();

                        var master = GetMaster();

                        if (results != null)
                        {
                            Stream stream = results.GetStream();

                            await SendPostData(stream);

                            // This retry path shows the local file directly and skips the server
                            // refetch.
                            if (Xamarin.Forms.ImageSource.FromFile(results.Path) is ImageSource imageSource)
                            {
                                if (master.Detail.Navigation.NavigationStack.LastOrDefault() is ConfigVisitCardPage configPage)
                                    configPage.ImgUser.Source = imageSource;
                            }
                            stream.Dispose();
                            results.Dispose();
                        }
                    }
                }
            }
            catch
            {
                // Any exception in either pick path, including upload errors, produces the same
                // retry message.
                await DisplayAlertApp("Aviso", "Não foi possivel carregar sua imagem, tente novamente!", "OK");
            }
            LoadingValues = false;
        }

        /// <summary>
        /// Posts the image and then refreshes the top page. When the stream is null the post and
        /// its alerts are skipped, but the reload and the LoadingValues toggling still happen.
        /// </summary>
        private async Task SendPostData(Stream stream)
        {
            // Raised for the whole upload and reload and lowered at the end, so callers see
            // loading only while this runs.
            LoadingValues = true;

            if (stream != null)
            {
                // The result of the boolean post decides between the success alert and the failure
                // alert. The empty strings are passed unchanged with the person code and the
                // stream.
                if (await HubService.PostMeusDadosAsync("", Userdate.codigopessoa, stream, "", ""))
                {
                    await DisplayAlertApp("Aviso", "Sua imagem foi carregada com sucesso!", "OK");
                }
                else
                {
                    await DisplayAlertApp("Aviso", "Não foi possivel carregar sua imagem, tente novamente!", "OK");
                }
            }

            // Reloads whatever view model is bound to the last page on the master's Detail stack,
            // so that page reflects the new image data. Nothing is reloaded if that context is not
            // a BaseViewModel.
            if (GetMaster().Detail.Navigation.NavigationStack.LastOrDefault().BindingContext is BaseViewModel page)
            {
                await page.LoadAsync();
            }
            LoadingValues = false;
        }
    }
}
