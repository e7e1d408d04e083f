/*
 * Handles the screen for adding contacts to an event, either by opening the event's participant
 * list or by scanning a QR code to exchange cards. QrCode checks the camera permission, asks for
 * it or opens the app settings when it is denied, and then hands over to CaptureCode. When a
 * connection is present, CaptureCode prepares the shared scan page, attaches the scan handler
 * once, closes any open popups and pushes the page. The handler sends the scanned text to
 * HubService, shows the reply and, for exchange replies, reloads contacts and sends a push
 * notification. The ShowCapture and initCapture fields carry state between these calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Util;
using _TALLEMEX.View;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace _TALLEMEX.ViewModels
{
    public class ContatosAddViewModel : BaseViewModel
    {
        /// <summary>
        /// Reused across calls; each CaptureCode run replaces it with the page returned by
        /// QrCodeControl.CaptureQRCODE, and the scan handler reaches it through the field rather
        /// than a copy.
        /// </summary>
        private CustomScanPage scanPage;
        private MessageService MessageService;
        /// <summary>
        /// Set to true after the scan handler is attached and never reset in this class, so later
        /// CaptureCode calls skip both the subscription and the first-time scanning setup.
        /// </summary>
        private bool initCapture;
        /// <summary>
        /// True while one scan result is being handled; further results that arrive in the meantime
        /// return early, so one code is not posted twice.
        /// </summary>
        private bool ShowCapture;
        public ContatosAddViewModel(Models.Eventos eventoAtual)
        {
            // CaptureIn starts true; QrCode clears it on entry and sets it back only when the
            // camera permission is still denied at the end.
            CaptureIn = true;
            scanPage = new CustomScanPage();
            EventoAtual = eventoAtual;
            // Calls ToUpper on nomeevento, so both eventoAtual and its event name must be non-null
            // or the constructor throws.
            ButtonText = TranslateString.TranslateText("ADICIONAR CONTATOS") + Environment.NewLine + TranslateString.TranslateText("DO EVENTO") + " " + EventoAtual.nomeevento.ToUpper();
            ButtonText2 = TranslateString.TranslateText("ADICIONAR CONTATOS") + " " + Environment.NewLine + TranslateString.TranslateText("VIA QRCODE");
            // Used after a successful exchange to reload the contact list.
            MessageService = Service.MessageService.GetInstance(null, null);
        }
        public string ButtonText { get; set; }
        public string ButtonText2 { get; set; }
        private bool isEnablePage;
        public bool IsEnablePage { get => isEnablePage; set => SetProperty(ref isEnablePage, value); }
        private bool captureIn;
        public bool CaptureIn { get => captureIn; set => SetProperty(ref captureIn, value); }

        /// <summary>
        /// Each read of the property builds a new Command, whose action starts Evento without
        /// awaiting it.
        /// </summary>
        public ICommand EventoCommand { get => new Command(async () => await Evento()); }

        public ICommand QrCodeCommand { get => new Command(async () => await QrCode()); }
        async Task Evento()
        {
            try
            {
                // Closes any open popups before navigating; if that throws, the error is logged
                // and the navigation below does not happen.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopupStack.Count > 0)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopAllAsync();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ËRRO POPPOPUP OK =>" + e.Message);
                return;
            }
            // The current event is passed as the parameter of the participants view model.
            await PushAsync<ParticipantesAgrupadosViewModel>(EventoAtual);
        }

        private async Task QrCode()
        {
            CaptureIn = false;
            // Only the Denied status blocks capture; any other status goes straight to
            // CaptureCode.
            var resultPermission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            if (resultPermission != Plugin.Permissions.Abstractions.PermissionStatus.Denied)
            {
                await CaptureCode();
            }
            else
            {
                if (resultPermission == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                {
                    var ResultDenied = false;
                    // The answer is true when the user picks "Permitir" and false for "Voltar".
                    var answer = await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar");
                    if (answer)
                    {
                        var requestAll = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                        // The request returns one status per permission, and ResultDenied is set
                        // when the camera entry is anything other than Granted.
                        foreach (var itemAll in requestAll)
                        {
                            if (itemAll.Key == Plugin.Permissions.Abstractions.Permission.Camera && itemAll.Value != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                ResultDenied = true;
                            }
                        }
                        if (ResultDenied)
                        {
                            // Opens the system settings; the status check below still runs right
                            // after this call.
                            Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                    else if (Application.Current.MainPage.Navigation.NavigationStack.Count() > 0)
                    {
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
                // Re-checks the permission whichever branch ran above; capture starts only if it
                // is no longer Denied, otherwise CaptureIn is restored to true.
                resultPermission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                if (resultPermission != Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                {
                    await CaptureCode();
                }
                else
                {
                    CaptureIn = true;
                }
            }
        }
        public async Task CaptureCode()
        {
            // Without a connection, nothing is scanned and only the alert in the else branch is
            // shown.
            if (await ConnectionsService.VerifyConnect() == true)
            {
                scanPage = QrCodeControl.CaptureQRCODE(scanPage);
                scanPage.BackgroundColor = Color.Transparent;
                // Captured by the handler's closure; since the handler is attached only on the
                // first run, it writes to this variable from that first call.
                var QRCodeRecept = string.Empty;
                if (!initCapture)
                {
                    // Runs on the scanner's callback and moves the work to the main thread,
                    // because it changes UI state and shows alerts.
                    scanPage.zxing.OnScanResult += (ZXing.Result result) =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                // The text is stored before the ShowCapture check, so a result
                                // that is ignored still overwrites QRCodeRecept.
                                QRCodeRecept = result.Text;
                                if (ShowCapture)
                                {
                                    return;
                                }
                                // Stops scanning and hides and disables the scan page before any
                                // network call, so no further codes are read while this one is
                                // processed.
                                scanPage.zxing.IsScanning = false;
                                if (!string.IsNullOrEmpty(result.Text))
                                {
                                    scanPage.zxing.IsScanning = false;
                                    scanPage.zxing.IsAnalyzing = false;
                                    scanPage.IsBusy = false;
                                    scanPage.IsVisible = false;
                                    scanPage.IsEnabled = false;
                                    LoadingValues = true;
                                    IsEnablePage = false;
                                    VibrateCall.Vibrate();
                                    ShowCapture = true;
                                    if (await ConnectionsService.VerifyConnect())
                                    {
                                        // The local user's saved personal data feeds the
                                        // notification text and the card configuration page.
                                        var resultPegaToken = serviceBackup.ReadLastBackup<DadosPessoais>();
                                        var response = await HubService.PostTrocaCartaoQrCodeAsync(QRCodeRecept);
                                        // The reply is split on ';': the first part is the message
                                        // shown to the user and the last part goes into
                                        // userssends. For "A;B;C" these are "A" and "C"; a reply
                                        // with no ';' gives the whole string for both.
                                        var replyResult = response.Split(';').First();
                                        string replyResultFormat = response.Split(';').Last();
                                        // A reply containing "?" is treated as a question; only
                                        // "Ok" opens the card configuration page with the local
                                        // user's data.
                                        if (replyResult.Contains("?"))
                                        {
                                            var confirm = await DisplayAlertApp("Aviso", replyResult, "Ok", "Cancelar");
                                            if (confirm == true)
                                            {
                                                await PushAsync<ConfigVisitCardViewModel>(resultPegaToken);
                                            }
                                        }
                                        else
                                        {
                                            await DisplayAlertApp("Aviso", replyResult, "Ok");
                                        }
                                        // Only replies beginning with "TROCA" reload contacts and
                                        // send a notification; other replies end after the alert.
                                        if (replyResult.StartsWith("TROCA", StringComparison.CurrentCulture))
                                        {
                                            await MessageService.LoadContatosAsync();
                                            var NameToSend = resultPegaToken.nomecracha;
                                            // A reply containing "EFETUADA" sends an acceptance
                                            // notice with no target page; any other "TROCA" reply
                                            // sends an invitation that opens the accept page.
                                            if (replyResult.Contains("EFETUADA"))
                                            {
                                                await HubService.PostPushNotification(new NotificacaoModel()
                                                {
                                                    AbrirPagina = "SEM DIRECIONAMENTO",
                                                    message = TranslateString.TranslateText("Agora você já pode se comunicar com") + " " + resultPegaToken.nomeusuario + " " + TranslateString.TranslateText("na seção de mensagens do app.") + Environment.NewLine + TranslateString.TranslateText("Clique no botão abaixo e acesse seus contatos."),
                                                    submessagent = resultPegaToken.nomeusuario + " " + TranslateString.TranslateText("aceitou seu convite!"),
                                                    title = EventoAtual.codigoconvidado.ToString(),
                                                    titulont = EventoAtual.codigoconvidado.ToString(),
                                                    typeofnotificationnt = "0",
                                                    Eventname = EventoAtual.nomeevento,
                                                    userssends = replyResultFormat,
                                                    Eventcode = EventoAtual.codigoevento.ToString(),
                                                    idmodel = EventoAtual.codigoconvidado,
                                                    usersremove = resultPegaToken.codigousuario.ToString()
                                                });
                                            }
                                            else
                                            {
                                                // Both notifications carry the event's guest code as
                                                // title, the event name and code, and the local
                                                // user's code in usersremove.
                                                await HubService.PostPushNotification(new NotificacaoModel()
                                                {
                                                    AbrirPagina = TranslateString.TranslateText("ACEITAR"),
                                                    message = TranslateString.TranslateText("Você recebeu um convite para troca de cartões de") + " " + NameToSend + ", " + TranslateString.TranslateText("da empresa") + " " + resultPegaToken.empresausuario + "." + Environment.NewLine + Environment.NewLine + TranslateString.TranslateText("Ao aceitar a troca, você concorda em compartilhar seu endereço de e-mail, assim como liberar a troca de mensagens no aplicativo, este contato ficará disponível em sua lista de contatos.") + Environment.NewLine + Environment.NewLine + TranslateString.TranslateText("Caso você decida ignorar este convite a pessoa não será notificada."),
                                                    submessagent = NameToSend + TranslateString.TranslateText("Quer trocar cartões!"),
                                                    title = EventoAtual.codigoconvidado.ToString(),
                                                    titulont = EventoAtual.codigoconvidado.ToString(),
                                                    typeofnotificationnt = "0",
                                                    Eventname = EventoAtual.nomeevento,
                                                    userssends = replyResultFormat,
                                                    Eventcode = EventoAtual.codigoevento.ToString(),
                                                    idmodel = EventoAtual.codigoconvidado,
                                                    usersremove = resultPegaToken.codigousuario.ToString()
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // Any exception in the processing block lands here; the user is
                                // alerted, the flags are cleared and the scan page and screen are
                                // made visible and enabled again.
                                await DisplayAlertApp("Aviso!", TranslateString.TranslateText("Não foi possivel enviar a solicitação, tente novamente."), "OK");
                                ShowCapture = false;
                                LoadingValues = false;
                                scanPage.IsVisible = true;
                                IsEnablePage = true;
                            }
                            // Clears the flag on both the success and failure paths; the early
                            // return above skips this, leaving the flag to the run that set it.
                            ShowCapture = false;
                        });
                    };
                    // The first-time setup below runs only together with the subscription, so it
                    // applies only to the first CaptureCode call.
                    initCapture = true;
                    scanPage.IsVisible = true;
                    scanPage.zxing.IsScanning = true;
                    scanPage.IsEnabled = true;
                }
                try
                {
                    // Open popups are closed before the scan page is pushed; if closing fails, the
                    // error is logged and the scan page is not shown.
                    if (Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopupStack.Count > 0)
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopAllAsync();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ËRRO POPPOPUP OK =>" + e.Message);
                    return;
                }
                // The scan page is pushed on the detail page's navigation; when GetMaster returns
                // null it is not shown at all.
                var MasterDetailPage = GetMaster();
                if (MasterDetailPage != null)
                    await MasterDetailPage.Detail.Navigation.PushAsync(scanPage);
            }
            else
            {
                await DisplayAlertApp("Aviso", TranslateString.TranslateText("Você não possui conexão ativa com a internet, tente novamente mais tarde."), "OK");
            }
        }

    }
}
