/*
 * Drives the login screen, which offers three ways in: email and password checked against the hub
 * API, a move to a phone-number login page, and a QR-code scan whose text is posted to the hub. A
 * forgot-password navigation sits alongside them. A successful login is announced by sending the
 * "userLogin" message through MessagingCenter with the returned login object, or, in the QR flow,
 * by pushing a data-validation page. IsEnabled gates the commands while a navigation is in flight,
 * and IsEnablePage with LoadingValues drive the busy state of each attempt. A persisted list of
 * app languages feeds a picker, and choosing one rebuilds the login page as the new navigation
 * root.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using _TALLEMEX.Models;
using _TALLEMEX.Abstractions;
using Plugin.Permissions.Abstractions;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using _TALLEMEX.View;
using Plugin.Permissions;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Util;
using _TALLEMEX.UI;


namespace _TALLEMEX.ViewModels
{
    internal class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Connectivity check used only by the email login. The SMS and QR paths call
        /// ConnectionsService from the base class instead.
        /// </summary>
        ControlConnect VerifyStateConnections;
        public LanguageSelecionApp selectedLanguageApp;
        /// <summary>
        /// Hub client for the email login, built in the constructor. The QR handler posts through
        /// the base class's HubService, not through this field.
        /// </summary>
        IHubApiService HubServiceLogin;
        string email;
        string password;
        string buttonCelQr;
        string buttonCelPhone;
        string placeHolderPassword;
        string placeHolderEmail;
        bool captureIn;
        bool isEnablePage;
        /// <summary>
        /// Set once the scan-result handler has been attached to the scanner, so later calls to
        /// CaptureCode do not subscribe it again and handle each scan twice.
        /// </summary>
        bool initCapture;
        /// <summary>
        /// True while a scanned result is being processed. The handler checks it first and drops
        /// any result that arrives during that work.
        /// </summary>
        bool ShowCapture;
        string qRMessage;
        string qRCodeRecept;
        string loginTextButton;
        /// <summary>
        /// One scan page kept for the view model's lifetime and pushed again on each capture.
        /// </summary>
        CustomScanPage scanPage;

        /// <summary>
        /// These commands and ShowQRCODESystem use IsEnabled as their can-execute predicate, so
        /// they are disabled while a page push has IsEnabled false.
        /// </summary>
        public Command LoginCommand { get; }
        public Command LoginSMSCommand { get;  }
        public Command EsqueciMinhaSenhaCommand { get; }

        public ObservableCollection<LanguageSelecionApp> LanguagesAppList { get; }

        public LanguageSelecionApp SelectedLanguageApp
        {
            set
            {
                SetProperty(ref selectedLanguageApp, value);
                 
            }
            get
            {
                return selectedLanguageApp;
            }

        }

        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }
        public string ButtonCelQr
        {
            get { return buttonCelQr; }
            set { SetProperty(ref buttonCelQr, value); }
        }

        public string ButtonCelPhone
        {
            get { return buttonCelPhone; }
            set { SetProperty(ref buttonCelPhone, value); }
        }

        public string PlaceHolderPassword
        {
            get { return placeHolderPassword; }
            set { SetProperty(ref placeHolderPassword, value); }
        }

        public string PlaceHolderEmail
        {
            get { return placeHolderEmail; }
            set { SetProperty(ref placeHolderEmail, value); }
        }

        public bool CaptureIn
        {
            get { return captureIn; }
            set { SetProperty(ref captureIn, value); }
        }

        public bool IsEnablePage
        {
            get { return isEnablePage; }
            set { SetProperty(ref isEnablePage, value); }
        }

        public string QRMessage
        {
            get { return qRMessage; }
            set { SetProperty(ref qRMessage, value); }
        }

        public string QRCodeRecept
        {
            get { return qRCodeRecept; }
            set { SetProperty(ref qRCodeRecept, value); }
        }

        public string LoginTextButton
        {
            get { return loginTextButton; }
            set { SetProperty(ref loginTextButton, value); }
        }

        /// <summary>
        /// Fills the language list first, so SelectedLanguageApp is already set before the commands
        /// and services exist. The five texts below are the same ones LoadAsync sets again.
        /// </summary>
        public LoginViewModel()
        {
   
            LanguagesAppList = new ObservableCollection<LanguageSelecionApp>();
            LanguagesAppSelections();

            CaptureIn = true;
            IsEnablePage = true;
            LoginCommand = new Command(async () => await Login(), () => IsEnabled);
            LoginSMSCommand = new Command(LoginSMS, () => IsEnabled);
            EsqueciMinhaSenhaCommand = new Command(EsqueciMinhaSenha, () => IsEnabled);
            VerifyStateConnections = new ControlConnect();
            EventoAtual = new Eventos();

            HubServiceLogin = new Service.HubApiService(true);
            scanPage = new CustomScanPage();

            ButtonCelQr = TranslateString.TranslateText("Logar via Qr-Code");
            ButtonCelPhone = TranslateString.TranslateText("Logar com número de celular");
            PlaceHolderEmail = TranslateString.TranslateText("email@suaempresa.com.br");
            PlaceHolderPassword = TranslateString.TranslateText("sua senha");
            LoginTextButton = TranslateString.TranslateText("LOGIN");
        }

        /// <summary>
        /// Clears IsEnabled for the whole awaited push, so repeated taps cannot stack recovery
        /// pages, and sets it back once the push completes.
        /// </summary>
        public async void EsqueciMinhaSenha()
        {
            IsEnabled = false;
            await this.PushAsync<RecuperarSenhaViewModel>();
            IsEnabled = true;
        }

        /// <summary>
        /// Marks the page busy, validates the inputs, checks the network and posts the credentials.
        /// Every outcome ends with IsEnablePage true. On success, LoadingValues is left true, and
        /// the personal data is fetched before "userLogin" is sent.
        /// </summary>
        async Task Login()
        {

            LoadingValues = true;
            IsEnablePage = false;

            try
            {
                // Only null is rejected here. An empty email fails the "@" test below, while an
                // empty password reaches the server.
                if (Email != null && Password != null)
                {

                    // The only format check is the presence of "@". For example, "ana@x" passes
                    // and "ana.x" shows the alert and stops.
                    if (!Email.Contains("@"))
                    {
                        IsEnablePage = true;
                        await DisplayAlertApp("Aviso", "O email informado não é valido. Verifique o email informado e tente novamente.", "OK");
                        LoadingValues = false;
                        return;
                    }

                    var resultVerifyConnect = await VerifyStateConnections.VerifyConnect();

                    if (resultVerifyConnect == true)
                    {


                        var dados = await HubServiceLogin.PostLoginAsync(Email, Password);


                        // A null Token is treated as bad credentials. Any exception thrown in the
                        // block lands in the catch below and shows the generic connection error.
                        if (dados.Token != null)
                        {
                            // Awaited before the message is sent, so the personal data has been
                            // requested by the time subscribers react to "userLogin".
                            await HubServiceLogin.GetDadosPessoaisAsync();

                            IsEnablePage = true;
                            MessagingCenter.Send(this, "userLogin", dados);
                        }
                        else
                        {
                            IsEnablePage = true;
                            await DisplayAlertApp("Aviso", "Login ou senha incorretos, verifique o que você digitou e tente novamente!", "Ok");
                            LoadingValues = false;

                        }
                    }
                    else
                    {
                        IsEnablePage = true;
                        await DisplayAlertApp("Aviso", "Não foi possivel conexão com a rede. Verifique sua conexão!", "Ok");
                        LoadingValues = false;

                    }
                }
                else
                {
                    IsEnablePage = true;

                    await DisplayAlertApp("Aviso", "Informe login e senha!", "Ok");
                    LoadingValues = false;
                }
            }
            catch
            {
                IsEnablePage = true;

                await DisplayAlertApp("Erro", "Não foi possivel realizar o login, verifique sua conexão.", "OK");
                LoadingValues = false;
            }


            // Runs after every branch that does not return early. The early return for a bad email
            // sets the same value just before its alert.
            IsEnablePage = true;
        }

        /// <summary>
        /// Only navigates when ConnectionsService reports a connection. IsEnabled is cleared just
        /// for the duration of the push.
        /// </summary>
        async void LoginSMS()
        {
            if (await ConnectionsService.VerifyConnect())
            {
                IsEnabled = false;
                await this.PushAsync<LoginTelViewModel>();
                IsEnabled = true;
            }
            else
            {
                await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "OK");
            }
        }

        /// <summary>
        /// Created lazily on first read and cached in showQRCODESystem, so bindings always receive
        /// the same command instance.
        /// </summary>
        public ICommand ShowQRCODESystem => showQRCODESystem ??
                  (showQRCODESystem = new Command(async () => await ExecuteshowQRCODESystemCommand(),() => IsEnabled));

        /// <summary>
        /// Asks for camera permission when needed, then opens the scanner. The IsEnablePage guard
        /// stops a second tap from starting a parallel run while the first is still awaiting.
        /// </summary>
        async Task ExecuteshowQRCODESystemCommand()
        {
            if (!IsEnablePage)
                return;

            IsEnablePage = false;

            var resultPermission = false;

            var permissionCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

            if (permissionCamera == PermissionStatus.Granted)
            {
                await CaptureCode();
                IsEnablePage = true;
            }
            else if (permissionCamera != PermissionStatus.Granted)
            {

                // Permission not granted: the alert returning true leads to a system permission
                // request, while false pops the current page if the navigation stack has any.
                var alert = await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar");

                IsEnablePage = true;

                if (alert)
                {

                    var _permissions = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });

                    foreach (var permissionResult in _permissions)
                    {
                        // Flags the case where the camera is still not granted after the request.
                        // The app settings are then opened so the user can grant it manually.
                        if (permissionResult.Key == Permission.Camera && permissionResult.Value != PermissionStatus.Granted)
                            resultPermission = true;
                    }

                    if (resultPermission)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                }
                else
                {
                    var GetCurrentPage = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                    if (GetCurrentPage.Count() > 0)
                        await Application.Current.MainPage.Navigation.PopAsync();
                }
                IsEnablePage = true;

                // Re-read after either branch. If the request just granted access, scanning starts
                // right away without a second tap. If access is still missing, nothing more
                // happens.
                permissionCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                if (permissionCamera == PermissionStatus.Granted)
                {
                    await CaptureCode();
                }
            }
        }

        



        /// <summary>
        /// Needs a live connection. It configures the shared scan page, attaches the result handler
        /// on the first call only, and pushes the scan page on every call. The handler then runs
        /// once per decoded result, on the main thread.
        /// </summary>
        public async Task CaptureCode() 
        {
            if (await ConnectionsService.VerifyConnect())
            {
                scanPage = QrCodeControl.CaptureQRCODE(scanPage, "", ZXing.BarcodeFormat.QR_CODE);

                // Scans only QR codes with the back camera and autofocus, waiting 2000 ms between
                // continuous scans so one code held in view is not reported many times a second.
                var options = new ZXing.Mobile.MobileBarcodeScanningOptions()
                {
                    DelayBetweenContinuousScans = 2000,
                    PossibleFormats = new List<ZXing.BarcodeFormat>()
                    {
                        ZXing.BarcodeFormat.QR_CODE
                    },
                    AutoRotate = true,
                    UseFrontCameraIfAvailable = false,
                    DisableAutofocus = false
                };

                scanPage.zxing.Options = options;

                scanPage.BackgroundColor = Color.Transparent;
                scanPage.zxing.AutoFocus();

                // Cleared before each session, so QRCodeRecept only ever holds text from the
                // current scan.
                QRCodeRecept = string.Empty;

                if (!initCapture)
                {
                    // Marshalled to the main thread because the handler updates bound properties,
                    // shows alerts and navigates.
                    scanPage.zxing.OnScanResult += (result) =>

                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            try
                            {
                                QRCodeRecept = result.Text;

                                // A result arriving while an earlier one is still being processed
                                // is dropped. The flag is raised a few lines below and cleared on
                                // every path that finishes processing.
                                if ((this.ShowCapture))
                                    return;

                                scanPage.zxing.IsScanning = false;


                                // An empty decode returns with scanning already stopped and the
                                // scan page still shown.
                                if (string.IsNullOrEmpty(result.Text))
                                {
                                    return;

                                }

                                // The scanner is stopped and the scan page hidden before any
                                // network call, so no further results arrive while the login is
                                // checked.
                                scanPage.zxing.IsScanning = false;
                                scanPage.zxing.IsAnalyzing = false;
                                scanPage.IsBusy = false;

                                scanPage.IsVisible = false;
                                scanPage.IsEnabled = false;



                                LoadingValues = true;
                                IsEnablePage = false;

                                VibrateCall.Vibrate();

                                this.ShowCapture = true;


                                if (await ConnectionsService.VerifyConnect())
                                {
                                    // Posts the raw scanned text. The nested checks below require
                                    // a non-null result, a non-empty Token and a nonzero
                                    // codigoconvidado. Any failure shows the same "could not
                                    // identify" alert and makes the scan page visible again.
                                    var registerUser = await HubService.PostUserQR(result.Text);


                                    if (registerUser != null)
                                    {
                                        if (!string.IsNullOrEmpty(registerUser.Token))
                                        {

                                            if (registerUser.codigoconvidado != 0)
                                            {
                                                int numTest = 0;
                                                // Strips uppercase "D" and tests whether the rest is
                                                // an integer. For example, "D4821" becomes "4821"
                                                // and parses. A lowercase "d4821" is unchanged,
                                                // fails to parse and so does not take the
                                                // development-environment path, even though the
                                                // check below upper-cases before looking for "D".
                                                bool isNumeric = int.TryParse(result.Text.Replace("D", ""), out numTest);

                                                if (registerUser.evento != null)
                                                { 
                                                    // The two branches differ by event country. For any
                                                    // value other than "155", EventoAtual is stored and
                                                    // the user's phone is required. For "155", or when
                                                    // no event came back, a cpf is required instead.
                                                    if (registerUser.evento.paisrealizacao != "155")
                                                    {
                                                        EventoAtual = registerUser.evento;

                                                        // The development-code path is repeated in each
                                                        // branch. Confirming the alert sends "userLogin"
                                                        // with the registered user. Cancelling discards the
                                                        // result and restarts the scanner. Both outcomes
                                                        // clear ShowCapture and return, so the next scan is
                                                        // processed.
                                                        if ((result.Text.ToUpper().Contains("D")) && (isNumeric))
                                                        {
                                                            if (await DisplayAlertApp("Aviso", "Você logou em ambiente de desenvolvimento. Este ambiente é feito para testes.", "OK", "Cancel"))
                                                                MessagingCenter.Send(this, "userLogin", registerUser);
                                                            else
                                                            {
                                                                registerUser = new Login();
                                                                LoadingValues = false;

                                                                scanPage.zxing.IsScanning = true;
                                                                scanPage.zxing.IsAnalyzing = true;
                                                                scanPage.IsBusy = false;

                                                                scanPage.IsVisible = true;
                                                                scanPage.IsEnabled = true;


                                                                IsEnablePage = false;
                                                                this.ShowCapture = true;
                                                            }

                                                            // Runs after either alert choice, so the ShowCapture
                                                            // value set in the cancel branch does not outlast
                                                            // this return.
                                                            this.ShowCapture = false;
                                                            return;
                                                        }

                                                        // A zero codigousuario skips the personal-data check
                                                        // and logs in directly with the QR result.
                                                        if (registerUser.codigousuario == 0)
                                                        {
                                                            MessagingCenter.Send(this, "userLogin", registerUser);
                                                            this.ShowCapture = false;
                                                            return;
                                                        }

                                                        // The fresh DadosPessoais is used as the holder for
                                                        // the data loaded below. UserDetail is set first so
                                                        // GetDadosPessoaisAsync can find the registered
                                                        // user.
                                                        Models.DadosPessoais myInfo = new DadosPessoais();

                                                        if (myInfo.codigousuario <= 0)
                                                        {
                                                            HubService.UserDetail = registerUser;
                                                            myInfo = await HubService.GetDadosPessoaisAsync();
                                                        }

                                                        // A phone number on record sends the user to the
                                                        // validation page together with the event. Without
                                                        // one, the alert tells them to update their
                                                        // registration, and the scan page is shown again.
                                                        if (!string.IsNullOrEmpty(myInfo.celularusuario))
                                                            await this.PushAsync<DadosValidatorViewModel>(registerUser, EventoAtual);
                                                        else
                                                        {
                                                            await DisplayAlertApp("Aviso", "Ops! Você não possui telefone celular registrado na inscrição do evento, atualize sua inscrição na secretaria do evento.", "OK");
                                                            LoadingValues = false;
                                                            scanPage.IsVisible = true;
                                                            IsEnablePage = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Same development-code handling as in the other
                                                        // branches. It has to come before the cpf check so a
                                                        // confirmed test code logs in directly.
                                                        if ((result.Text.ToUpper().Contains("D")) && (isNumeric))
                                                        {
                                                            if (await DisplayAlertApp("Aviso", "Você logou em ambiente de desenvolvimento. Este ambiente é feito para testes.", "OK", "Cancel"))
                                                                MessagingCenter.Send(this, "userLogin", registerUser);
                                                            else
                                                            {
                                                                registerUser = new Login();
                                                                LoadingValues = false;
                                                                scanPage.zxing.IsScanning = true;
                                                                scanPage.zxing.IsAnalyzing = true;
                                                                scanPage.IsBusy = false;

                                                                scanPage.IsVisible = true;
                                                                scanPage.IsEnabled = true;


                                                                IsEnablePage = false;
                                                                this.ShowCapture = true;

                                                            }

                                                            this.ShowCapture = false;
                                                            return;
                                                        }


                                                        // With a cpf, the validation page is pushed without
                                                        // the event argument, unlike the phone-based branch
                                                        // above.
                                                        if (!string.IsNullOrEmpty(registerUser.cpf))
                                                        {
                                                            await this.PushAsync<DadosValidatorViewModel>(registerUser);
                                                        }
                                                        else
                                                        {
                                                            LoadingValues = false;
                                                            await DisplayAlertApp("Aviso", "Ops! Você não possui o seu cpf registrado na inscrição do evento, atualize sua inscrição na secretaria do evento.", "OK");
                                                            LoadingValues = false;
                                                            scanPage.IsVisible = true;
                                                            IsEnablePage = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // No event came back: handled exactly like the "155"
                                                    // branch, with the development-code check first and
                                                    // then the cpf requirement.
                                                    if ((result.Text.ToUpper().Contains("D")) && (isNumeric))
                                                    {
                                                        if (await DisplayAlertApp("Aviso", "Você logou em ambiente de desenvolvimento. Este ambiente é feito para testes.", "OK", "Cancel"))
                                                            MessagingCenter.Send(this, "userLogin", registerUser);
                                                        else
                                                        {
                                                            registerUser = new Login();
                                                            LoadingValues = false;
                                                            scanPage.zxing.IsScanning = true;
                                                            scanPage.zxing.IsAnalyzing = true;
                                                            scanPage.IsBusy = false;

                                                            scanPage.IsVisible = true;
                                                            scanPage.IsEnabled = true;


                                                            IsEnablePage = false;
                                                            this.ShowCapture = true;

                                                        }

                                                        this.ShowCapture = false;
                                                        return;
                                                    }


                                                    if (!string.IsNullOrEmpty(registerUser.cpf))
                                                    {
                                                        await this.PushAsync<DadosValidatorViewModel>(registerUser);
                                                    }
                                                    else
                                                    {
                                                        LoadingValues = false;
                                                        await DisplayAlertApp("Aviso", "Ops! Você não possui o seu cpf registrado na inscrição do evento, atualize sua inscrição na secretaria do evento.", "OK");
                                                        LoadingValues = false;
                                                        scanPage.IsVisible = true;
                                                        IsEnablePage = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A non-null result whose codigoconvidado is 0 is
                                                // rejected with the same message as a missing token
                                                // or a null result.
                                                await DisplayAlertApp("Aviso", "Não foi possivel identificar esse QRCODE, tente novamente.", "OK");
                                                LoadingValues = false;
                                                scanPage.IsVisible = true;
                                                IsEnablePage = true;
                                            }
                                        }
                                        else
                                        {
                                            await DisplayAlertApp("Aviso", "Não foi possivel identificar esse QRCODE, tente novamente.", "OK");
                                            LoadingValues = false;
                                            scanPage.IsVisible = true;
                                            IsEnablePage = true;

                                        }

                                    }
                                    else
                                    {
                                        await DisplayAlertApp("Aviso", "Não foi possivel identificar esse QRCODE, tente novamente.", "OK");
                                        LoadingValues = false;
                                        scanPage.IsVisible = true;
                                        IsEnablePage = true;

                                    }
                                }
                                else
                                {
                                    // The scanner was already stopped above. Showing the page
                                    // again here lets the user see the scanner once connectivity
                                    // returns.
                                    await DisplayAlertApp("Aviso", "Não foi possivel verificar seu login, você não possui conexão com a internet, verifique sua conexão e tente novamente.", "OK");
                                    LoadingValues = false;

                                    scanPage.IsVisible = true;
                                    IsEnablePage = true;
                                }


                            }
                            catch
                            {
                                // Any exception in the handler, such as a failed hub call, ends
                                // with this alert. ShowCapture is cleared so later scans are
                                // processed.
                                await DisplayAlertApp("Aviso!", "Código invalido, tente novamente.", "OK");
                                this.ShowCapture = false;
                                LoadingValues = false;

                                scanPage.IsVisible = true;
                                IsEnablePage = true;
                            }

                            // Releases the guard after normal completion. Paths that returned
                            // early either cleared it themselves or never raised it.
                            this.ShowCapture = false;
                        });

                    // Only marks the handler as attached and starts scanning. Later calls skip
                    // these lines, and the handler itself turns scanning back on where needed.
                    this.initCapture = true;
                    scanPage.IsVisible = true;
                    scanPage.zxing.IsScanning = true;
                    scanPage.IsEnabled = true;

                }


                // Pushed on every call, including when the handler was already attached earlier.
                await Application.Current.MainPage.Navigation.PushAsync(scanPage);



            }
            else
            {
                await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "OK");
            }
        }


        /// <summary>
        /// Removes every occurrence of P from the navigation stack. It iterates over a ToList copy
        /// so RemovePage does not change the collection being enumerated. It does nothing when
        /// Navigation is null.
        /// </summary>
        private void ClearStack(Page P)
        {
            if (Navigation != null)
            {
                foreach (Page er in Navigation.NavigationStack.ToList())
                {
                    if (er == P)
                    {
                        Navigation.RemovePage(er);
                    }
                }
            }
        }

        private ICommand showQRCODESystem;



        /// <summary>
        /// Loads the language list from the last backup, or writes the three defaults when none
        /// exist. An English entry is added to older backups that lack one. Any exception is
        /// swallowed, which can leave the list empty with no selection.
        /// </summary>
        void LanguagesAppSelections()
        {
            try
            {
                LanguagesAppList.Clear();

                List<LanguageSelecionApp> Items = new List<LanguageSelecionApp>();

                var GetCurrent = serviceBackup.ReadLastBackup<LanguageSelecionApp>(true);

                // Portuguese is the only default entry marked IsSelected, so a first run without a
                // backup selects it.
                Items.Add(new LanguageSelecionApp() { IsSelected = true, Flag = "brazil.png", Country = TranslateString.TranslateText("Português (Brasil)"), LanguageSelected = "pt" });

                Items.Add(new LanguageSelecionApp() { Flag = "spanish.png", Country = TranslateString.TranslateText("Espanhol (Spain)"), LanguageSelected = "es" });

                Items.Add(new LanguageSelecionApp() { Flag = "usaflag.png", Country = TranslateString.TranslateText("English (USA)"), LanguageSelected = "en" });

                if (GetCurrent == null || (GetCurrent != null && GetCurrent.Count() <= 0))
                {
                    var setBackupCountries = serviceBackup.WriteLastBackup<LanguageSelecionApp>(Items).ToList();
                }
                else
                {
                    Items = GetCurrent.ToList();

                    // When "en" is missing from a stored list, only English is appended and the
                    // list is written back. The stored entries and their IsSelected flags are
                    // kept.
                    if (Items.Where(x => x.LanguageSelected == "en").Count() <= 0)
                    {
                        Items.Add(new LanguageSelecionApp() { Flag = "usaflag.png", Country = TranslateString.TranslateText("English (USA)"), LanguageSelected = "en" });

                        var setBackupCountries = serviceBackup.WriteLastBackup<LanguageSelecionApp>(Items).ToList();
                    }
                }

                foreach (var Item in Items)
                    LanguagesAppList.Add(Item);

                // FirstOrDefault returns null when no stored entry is marked selected, leaving
                // SelectedLanguageApp empty.
                if (LanguagesAppList.Count() > 0)
                    SelectedLanguageApp = LanguagesAppList.FirstOrDefault(x => x.IsSelected == true);

                OnPropertyChanged(nameof(LanguagesAppList));
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Marks the chosen language, persists the list, then replaces the whole navigation stack
        /// with a fresh LoginPage so every text is built again. A null choice returns without
        /// changes, and any failure shows a "could not change language" alert.
        /// </summary>
        public async void OnLanguageSelectedPicker(LanguageSelecionApp pickerLanguageSelected, Picker picker)
        {

            try
            {
                if (pickerLanguageSelected == null)
                    return;

                // Rebuilds the list from the backup when it is empty. Defaults are written and
                // read back first if no backup exists, so the list always comes from stored data.
                if (LanguagesAppList == null || (LanguagesAppList != null && LanguagesAppList.Count() <= 0))
                {
                    LanguagesAppList.Clear();

                    List<LanguageSelecionApp> Items = new List<LanguageSelecionApp>();

                    var GetCountries = serviceBackup.ReadLastBackup<LanguageSelecionApp>(true);

                    Items.Add(new LanguageSelecionApp() { IsSelected = true, Flag = "brazil.png", Country = TranslateString.TranslateText("Português (Brasil)"), LanguageSelected = "pt" });

                    Items.Add(new LanguageSelecionApp() { Flag = "spanish.png", Country = TranslateString.TranslateText("Espanhol (Spain)"), LanguageSelected = "es" });

                    Items.Add(new LanguageSelecionApp() { Flag = "usaflag.png", Country = TranslateString.TranslateText("English (USA)"), LanguageSelected = "en" });

                    if (GetCountries == null || (GetCountries != null && GetCountries.Count() <= 0))
                    {
                        var setBackupCountries = serviceBackup.WriteLastBackup<LanguageSelecionApp>(Items).ToList();

                        GetCountries = serviceBackup.ReadLastBackup<LanguageSelecionApp>(true);
                    }

                    foreach (var Item in GetCountries)
                        LanguagesAppList.Add(Item);
                }


                foreach (var items in LanguagesAppList)
                {
                    items.IsSelected = false;

                    // Entries are matched by Flag, not by LanguageSelected. Every other entry is
                    // deselected, so at most one entry per distinct flag ends up selected.
                    if (items.Flag == pickerLanguageSelected.Flag)
                    {
                        items.IsSelected = true;
                        SelectedLanguageApp = items;
                    }
                }


                // Written before the new view model is built, because its constructor reads this
                // backup in LanguagesAppSelections to choose the selected language.
                serviceBackup.WriteLastBackup<LanguageSelecionApp>(LanguagesAppList).ToList();

                var LoginNewTranslate = new View.LoginPage() {

                    BindingContext = new LoginViewModel()
                    {
                        ButtonCelQr = TranslateString.TranslateText("Logar via Qr-Code"),
                        ButtonCelPhone = TranslateString.TranslateText("Logar com número de celular"),
                        PlaceHolderEmail = TranslateString.TranslateText("email@suaempresa.com.br"),
                        PlaceHolderPassword = TranslateString.TranslateText("sua senha"),
                        LoginTextButton = TranslateString.TranslateText("LOGIN")
                    }
                };

                this.Navigation = Application.Current.MainPage.Navigation;

                // The new page is inserted under the current root, then PopToRootAsync pops
                // everything above it. The new login page is left as the only root.
                Navigation.InsertPageBefore(LoginNewTranslate, Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault());

                await Navigation.PopToRootAsync();
            }
            catch (Exception)
            {
                await DisplayAlertApp("Aviso", "Não foi possivel alterar o idioma, tente novamente.", "OK");
            }

        }

        /// <summary>
        /// Sets the same five translated texts as the constructor, so they are read again each time
        /// the page loads.
        /// </summary>
        public override async Task LoadAsync()
        {

            ButtonCelQr = TranslateString.TranslateText("Logar via Qr-Code");
            ButtonCelPhone = TranslateString.TranslateText("Logar com número de celular");
            PlaceHolderEmail = TranslateString.TranslateText("email@suaempresa.com.br");
            PlaceHolderPassword = TranslateString.TranslateText("sua senha");
            LoginTextButton = TranslateString.TranslateText("LOGIN");
        }
    }
}
