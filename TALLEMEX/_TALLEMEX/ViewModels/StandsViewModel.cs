/*
 * Loads the event's stands, keeps only those flagged as having a stand, and lays them out three
 * per row in StandsList, styling each one by whether it has been read. Tapping a stand image finds
 * that stand's quota in the last backup of grouped sponsors and opens a detail page modally. The
 * QR command checks camera permission, then pushes one reusable scan page whose result handler
 * posts the scanned code and reloads the list when the reply names a stand. InitCaptureButton
 * works as a latch shared by both commands: each clears it on entry, and further taps are ignored
 * until it is set true again.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Models.ListViews;
using _TALLEMEX.UI.Util;
using _TALLEMEX.View;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.Permissions;
using _TALLEMEX.UI.Controls;
using Plugin.Permissions.Abstractions;

namespace _TALLEMEX.ViewModels
{
    public class StandsViewModel : BaseViewModel
    {
        private string idImage;
        private string qRMessage;
        private string qRCodeRecept;
        private string columnIndex;


        /// <summary>
        /// Set true once the scan result handler has been attached, or after a failed capture;
        /// while true, CaptureCode pushes the scan page without subscribing another handler, so
        /// results are not handled twice.
        /// </summary>
        bool initCapture;

        /// <summary>
        /// True only while the invalid-code alert is open; results arriving then are stored in
        /// QRCodeRecept but otherwise ignored.
        /// </summary>
        bool ShowCapture { get; set; }

        /// <summary>
        /// Scan page kept across captures; CaptureCode replaces it with whatever
        /// QrCodeControl.CaptureQRCODE returns for it.
        /// </summary>
        CustomScanPage scanPage;

        private bool captureIn;

        private ICommand showDetailPatrocinador;

        private ICommand showQRCODESystem;

        /// <summary>
        /// Each entry holds three stands; a short final row is padded with empty StandsModel
        /// instances. LoadAsync clears and refills it.
        /// </summary>
        public ObservableCollection<StandsViewList> StandsList { get; }

        /// <summary>
        /// Identificador da imagem clicada
        /// </summary>
        public string IdImage
        {
            get { return idImage; }
            set { SetProperty(ref idImage, value); }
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

        public string ColumnIndex
        {
            get { return columnIndex; }
            set { SetProperty(ref columnIndex, value); }
        }

        public bool CaptureIn
        {
            get { return captureIn; }
            set { SetProperty(ref captureIn, value); }
        }

        /// <summary>
        /// Both flags start true so the first tap on either command is accepted.
        /// </summary>
        public StandsViewModel(Eventos eventoAtual) : base()
        {
            EventoAtual = eventoAtual;
            QRMessage = "Leia o QR Code das empresas que você visitar no Network Point, a cada visita você ganha pontos no Programa Fraterno.";
            StandsList = new ObservableCollection<StandsViewList>();
            scanPage = new CustomScanPage();
            CaptureIn = true;
            InitCaptureButton = true;
        }

        /// <summary>
        /// Resets the capture flags, then rebuilds the grid from scratch, so it can be called again
        /// after a successful scan.
        /// </summary>
        public override async Task LoadAsync()
        {
            CaptureIn = true;
            InitCaptureButton = true;
            StandsList.Clear();
            LoadingValues = true;
            // If the hub returns null or no stands, the last saved backup is used instead.
            var resultStands = await this.HubService.GetStandsAsync();
            if (resultStands == null || !resultStands.Any())
                resultStands = serviceBackup.ReadLastBackup<StandsModel>(true);
            LoadingValues = false;
            // column counts every kept stand and picks its slot by modulo 3; row counts completed
            // rows.
            var column = 0;
            var row = 0;
            // Slot holders, replaced by fresh empty models after each full row; an empty model
            // marks an unfilled slot.
            StandsModel colunaEsquerda = new StandsModel();
            StandsModel colunaMeio = new StandsModel();
            StandsModel colunaDireita = new StandsModel();
            bool eventoEncontrado = false;
            var standsCount = 0;
            foreach (StandsModel item in resultStands.Where(c => c.possuistand == true))
            {
                item.columnposition = column;
                item.rowposition = row;

                // Unread stands are drawn at a third of full opacity with the alternate colour
                // flag; read stands are fully opaque.
                if (!item.lido)
                {
                    item.visitastandOpacity = 0.33;
                    item.visitarstandsColor = true;
                    item.visitastandColor = false;
                }
                else
                {
                    item.visitastandOpacity = 1;
                    item.visitastandColor = true;
                    item.visitarstandsColor = false;
                }

                // Example: the fifth kept stand has column 4, and 4 % 3 = 1, so it fills the
                // middle slot; the sixth (5 % 3 = 2) fills the right slot, closes row 1 and
                // increments row. rowposition was set before the increment, so all three share the
                // same row.
                if (column % 3 == 0)
                {
                    item.columnposition = 0;
                    colunaEsquerda = item;
                }
                if (column % 3 == 1)
                {
                    item.columnposition = 1;
                    colunaMeio = item;
                }
                if (column % 3 == 2)
                {
                    item.columnposition = 2;
                    colunaDireita = item;
                    row++;
                    StandsViewList standsViewList = new StandsViewList(colunaEsquerda, colunaMeio, colunaDireita);
                    StandsList.Add(standsViewList);
                    colunaEsquerda = new StandsModel();
                    colunaMeio = new StandsModel();
                    colunaDireita = new StandsModel();
                }
                standsCount++;
                column++;
            }

            // A leftover left slot means one or two stands remain. Example: with 7 stands, rows 0
            // and 1 are full, and stand 7 sits alone in row 2 beside two empty models.
            if (colunaEsquerda.nomeempresa != null)
            {
                colunaEsquerda.columnposition = 0;
                colunaMeio.columnposition = 1;
                colunaDireita.columnposition = 2;
                colunaEsquerda.rowposition = colunaMeio.rowposition = colunaDireita.rowposition = row++;
                StandsViewList standsViewList = new StandsViewList(colunaEsquerda, colunaMeio, colunaDireita);
                StandsList.Add(standsViewList);
            }

            // When no event colour is set, the app resource colour is used, written as "#" plus
            // its RGB hex.
            if (string.IsNullOrEmpty(EventColor))
            {
                Color color = (Color)Application.Current.Resources["BlackCollorDefault"];
                EventColor = "#" + color.ToRgbHex();
            }

            // Raises a change notice for the property itself, on top of the collection's own add
            // and clear notices.
            OnPropertyChanged(nameof(StandsList));
        }

        public ICommand ShowDetailPatrocinador =>
             showDetailPatrocinador ?? (showDetailPatrocinador = new Command(async () => await ExecuteshowDetailPatrocinadorCommand(), () => { return IsEnabled; }));

        /// <summary>
        /// Runs only when the latch is open. It finds the tapped stand by comparing IdImage with
        /// each slot's img, then opens the matching quota page.
        /// </summary>
        async Task ExecuteshowDetailPatrocinadorCommand()
        {
            if (InitCaptureButton)
            {
                InitCaptureButton = false;
                LoadingValues = true;
                string tempidImage = IdImage;

                StandsModel patrocinadorresult = new StandsModel();

                // Every slot of every row is checked, so the last match wins. With no match the
                // result stays a blank StandsModel.
                foreach (var item in StandsList)
                {
                    if (item.Patrocinador1.img == tempidImage)
                        patrocinadorresult = item.Patrocinador1;
                    if (item.Patrocinador2.img == tempidImage)
                        patrocinadorresult = item.Patrocinador2;
                    if (item.Patrocinador3.img == tempidImage)
                        patrocinadorresult = item.Patrocinador3;
                }
                LoadingValues = false;
                // Returns without pushing when the top page is already a sponsor detail page, so
                // two taps cannot stack two copies.
                if (Navigation.NavigationStack.Last().BindingContext.GetType() == typeof(DetailPatrocinadorViewModel))
                    return;

                // Flattens the quotas of all backed-up sponsor groups and takes the first whose
                // codigocota equals the stand's.
                var getcota = serviceBackup.ReadLastBackup<PatrocinadoresAgrupados>(true).SelectMany(p => p.cotas).FirstOrDefault(c => c.codigocota == patrocinadorresult.codigocota);

                await this.PushAsyncModal<DetailPatrocinadorViewModel>(getcota, EventoAtual);
            }
        }

        public ICommand ShowQRCODESystem =>
            showQRCODESystem ?? (showQRCODESystem = new Command(async () => await ExecuteshowQRCODESystemCommand()));

        public bool initCaptureButton = false;
        public bool InitCaptureButton
        {
            get { return initCaptureButton; }
            set { SetProperty(ref initCaptureButton, value); }
        }

        /// <summary>
        /// Any permission status other than Denied goes straight to capture. On Denied, the user is
        /// asked before the system prompt is shown, and the status is checked again afterwards.
        /// </summary>
        async Task ExecuteshowQRCODESystemCommand()
        {
            if (InitCaptureButton)
            {
                InitCaptureButton = false;
                CaptureIn = false;

                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                if (status != PermissionStatus.Denied)
                {

                    await CaptureCode();

                }
                else if (status == PermissionStatus.Denied)
                {

                    bool resultPermission = false;

                    if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar"))
                    {
                        var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                        foreach (var item in result)
                        {
                            // Any camera result other than Granted sends the user to the app
                            // settings page.
                            if (item.Key == Permission.Camera && item.Value != PermissionStatus.Granted)
                            {
                                resultPermission = true;
                            }
                        }

                        if (resultPermission)
                        {
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                    else if (Application.Current.MainPage.Navigation.NavigationStack.Count() > 0)
                    {
                        // Declining pops the top page of the main navigation when it has any
                        // pages.
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                    InitCaptureButton = true;
                    // Re-reads the status because the request or the settings page may have
                    // changed it. If it is still Denied, both flags are reopened so the button
                    // works again.
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (status != PermissionStatus.Denied)
                    {
                        await CaptureCode();
                    }
                    else
                    {
                        CaptureIn = true;
                        InitCaptureButton = true;
                    }

                }

            }
        }

        /// <summary>
        /// Ensures a single result handler exists, then removes the scan page from the stack and
        /// pushes it again, so it ends up on top exactly once.
        /// </summary>
        public async Task CaptureCode()
        {
            try
            {
                scanPage = QrCodeControl.CaptureQRCODE(scanPage);
                
                scanPage.BackgroundColor = Color.Transparent;

                var captured = false;

                // A scan page already on the stack also suppresses handler setup.
                foreach (var item in Navigation.NavigationStack)
                    if (item.GetType() == typeof(CustomScanPage))
                        captured = true;

                if (!initCapture && !captured)
                {
                    // The result is handled on the main thread because it updates bound properties
                    // and shows navigation and alerts.
                    scanPage.zxing.OnScanResult += (result) =>
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                QRCodeRecept = result.Text;

                                if (ShowCapture)
                                    return;

                                // Scanning stops before any network call, so one code leads to at
                                // most one post.
                                scanPage.zxing.IsScanning = false;

                                if (string.IsNullOrEmpty(QRCodeRecept))
                                {
                                    return;
                                }
                                    
                                VibrateCall.Vibrate();

                                //consulta o servidor se existe conexão
                                if (await this.ConnectionsService.VerifyConnect())
                                {
                                    // Only the text after the last slash is sent. Example:
                                    // "x/y/123" posts "123"; text with no slash is sent whole.
                                    string sucesso = await this.HubService.PostStandsAsync(QRCodeRecept.Split('/').Last());
                                    // Case is ignored. "STAND" is tested first, so a reply
                                    // containing both words reloads the list; any other reply is
                                    // shown as a message.
                                    if (sucesso.ToUpper().Contains("STAND"))
                                    {
                                        await LoadAsync();

                                    }
                                    else if (sucesso.ToUpper().Contains("MULTIPLO"))
                                    {
                                        await this.PushAsync<InteractMultiploViewModel>(EventoAtual);
                                    }
                                    else
                                    {
                                        await this.DisplayAlertApp("Aviso", sucesso, "OK");
                                    }
                                    InitCaptureButton = true;
                                } 
                                else
                                {
                                    await this.DisplayAlertApp("Aviso", "Não foi possivel registrar sua passagem pelo stand, você não possui conexão com a internet, verifique sua conexão e tente novamente.", "OK");
                                    InitCaptureButton = true;
                                }
                                    

                            }
                            catch
                            {
                                // Any exception raised while handling a result ends here and is
                                // reported as an invalid code.
                                ShowCapture = true;
                                await this.DisplayAlertApp("Aviso!", "Código invalido, tente novamente.", "OK");
                                ShowCapture = false;
                                InitCaptureButton = true;
                            }
                        });
                    // The handler is now attached. The fields are reset and the scanner is enabled
                    // before the page is pushed.
                    initCapture = true;
                    InitCaptureButton = true;
                    QRCodeRecept = "";
                    ClearStack(scanPage);
                    scanPage.zxing.IsScanning = true;
                    scanPage.IsEnabled = true;
                    
                }

                ClearStack(scanPage);
                await this.Navigation.PushAsync(scanPage);

            }
            catch
            {
                // On failure the state is reset and the scanner re-enabled, but the page is not
                // pushed.
                initCapture = true;
                InitCaptureButton = true;
                QRCodeRecept = "";
                ClearStack(scanPage);
                scanPage.zxing.IsScanning = true;
                scanPage.IsEnabled = true;

            }
        }

        /// <summary>
        /// Removes every occurrence of the given page instance from this view model's navigation
        /// stack.
        /// </summary>
        void ClearStack(Page P)
        {
            // Iterates over a copy, because RemovePage changes NavigationStack during the loop.
            foreach (var p in Navigation.NavigationStack.ToList())
            {
                if (p == P)
                    Navigation.RemovePage(p);

            }
        }

    }
}
