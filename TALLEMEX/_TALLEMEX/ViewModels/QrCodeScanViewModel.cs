/*
 * Drives the stand-visit screen. LoadAsync fetches the user's points and the stand list, falling
 * back to local backups when the service returns nothing. It then calls LoadGrafico, which draws
 * the radial gauge of visited multiplo stands against a goal and sets the gift message, and
 * LoadSponsorsList, which lays the stands out three per row in StandsList. The scan command checks
 * camera permission, and CaptureCode then pushes a reused scanner page whose result handler posts
 * the code and calls LoadAsync again. InitCaptureButton works as a busy flag shared by the scan
 * and detail commands, and LoadGrafico only draws while a QrCodeScanPage is the top page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.Models.ListViews;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Util;
using _TALLEMEX.View;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace _TALLEMEX.ViewModels
{
    public class QrCodeScanViewModel : BaseViewModel
    {
        /// <summary>
        /// Created once here and reused by every scan. CaptureCode hands it back to
        /// QrCodeControl.CaptureQRCODE and removes it from the navigation stack before pushing it
        /// again.
        /// </summary>
        private CustomScanPage scanPage;
        /// <summary>
        /// Set from the grafico of the QrCodeScanPage on top of the stack each time LoadGrafico
        /// draws.
        /// </summary>
        private ChartView graficoAtual { get; set; }

        private ICommand showQRCODESystem;

        private ICommand showDetailPatrocinador;

        private ICommand showDisplayInfoFraterno;

        private ICommand showDisplayInfoMultiplo;

        private string multiploPercent;

        private string idImage;

        /// <summary>
        /// Holds the last stand list loaded. ExecuteshowDisplayInfoMultiploCommand recounts its
        /// lido and possuimultiplo flags, so LoadAsync must fill it first.
        /// </summary>
        public IEnumerable<StandsModel> ListSponsors;

        private string marketVisitsImage;

        private string qRMessage;

        private string qRCodeRecept;

        private string columnIndex;

        private float multiploMyPoints;

        /// <summary>
        /// Set once the scan-result handler has been attached, so later CaptureCode calls skip
        /// attaching another handler.
        /// </summary>
        private bool initCapture;

        /// <summary>
        /// True while the invalid-code alert is open; the scan handler ignores results during that
        /// time.
        /// </summary>
        private bool ShowCapture;

        private bool captureIn;

        private bool getMessageMultiplo;

        public bool initCaptureButton;

        public double opacityGraficoRadial;

        private float pageSizeInfoVisits;

        public ObservableCollection<StandsViewList> StandsList { get; }

        public Fraterno PontosUsuario { get; set; }

        public ICommand ShowQRCODESystem
        {
            get
            {
                ICommand result;
                // Each command is built on first read and cached. This one has no CanExecute, so
                // unlike the three below it does not depend on IsEnabled.
                if ((result = showQRCODESystem) == null)
                {
                    result = (showQRCODESystem = new Command(async () =>
                    {
                        await ExecuteshowQRCODESystemCommand();
                    }));
                }
                return result;
            }
        }

        public ICommand ShowDetailPatrocinador
        {
            get
            {
                ICommand result;
                if ((result = showDetailPatrocinador) == null)
                {
                    result = (showDetailPatrocinador = new Command(async () =>
                    {
                        await ExecuteshowDetailPatrocinadorCommand();
                    }, () => IsEnabled));
                }
                return result;
            }
        }

        public ICommand ShowDisplayInfoFraterno
        {
            get
            {
                ICommand result;
                if ((result = showDisplayInfoFraterno) == null)
                {
                    result = (showDisplayInfoFraterno = new Command(async () =>
                    {
                        await ExecuteshowDisplayInfoFraternoCommand();
                    }, () => IsEnabled));
                }
                return result;
            }
        }

        public ICommand ShowDisplayInfoMultiplo
        {
            get
            {
                ICommand result;
                if ((result = showDisplayInfoMultiplo) == null)
                {
                    result = (showDisplayInfoMultiplo = new Command(async () =>
                    {
                        await ExecuteshowDisplayInfoMultiploCommand();
                    }, () => IsEnabled));
                }
                return result;
            }
        }

        public string MultiploPercent
        {
            get
            {
                return multiploPercent;
            }
            set
            {
                SetProperty(ref multiploPercent, value, "MultiploPercent");
            }
        }

        public string IdImage
        {
            get
            {
                return idImage;
            }
            set
            {
                SetProperty(ref idImage, value, "IdImage");
            }
        }

        public string MarketVisitsImage
        {
            get
            {
                return marketVisitsImage;
            }
            set
            {
                SetProperty(ref marketVisitsImage, value, "MarketVisitsImage");
            }
        }

        public string QRMessage
        {
            get
            {
                return qRMessage;
            }
            set
            {
                SetProperty(ref qRMessage, value, "QRMessage");
            }
        }

        public string QRCodeRecept
        {
            get
            {
                return qRCodeRecept;
            }
            set
            {
                SetProperty(ref qRCodeRecept, value, "QRCodeRecept");
            }
        }

        public string ColumnIndex
        {
            get
            {
                return columnIndex;
            }
            set
            {
                SetProperty(ref columnIndex, value, "ColumnIndex");
            }
        }

        public float MultiploMyPoints
        {
            get
            {
                return multiploMyPoints;
            }
            set
            {
                SetProperty(ref multiploMyPoints, value, "MultiploMyPoints");
            }
        }

        public bool CaptureIn
        {
            get
            {
                return captureIn;
            }
            set
            {
                SetProperty(ref captureIn, value, "CaptureIn");
            }
        }

        public bool GetMessageMultiplo
        {
            get
            {
                return getMessageMultiplo;
            }
            set
            {
                SetProperty(ref getMessageMultiplo, value, "GetMessageMultiplo");
            }
        }

        /// <summary>
        /// Busy flag shared by the scan and sponsor-detail commands. The detail command returns at
        /// once while it is false, and the scan command skips its work while it is false.
        /// </summary>
        public bool InitCaptureButton
        {
            get
            {
                return initCaptureButton;
            }
            set
            {
                SetProperty(ref initCaptureButton, value, "InitCaptureButton");
            }
        }

        public double OpacityGraficoRadial
        {
            get
            {
                return opacityGraficoRadial;
            }
            set
            {
                SetProperty(ref opacityGraficoRadial, value, "OpacityGraficoRadial");
            }
        }

        public float PageSizeInfoVisits
        {
            get
            {
                return pageSizeInfoVisits;
            }
            set
            {
                SetProperty(ref pageSizeInfoVisits, value, "PageSizeInfoVisits");
            }
        }

        public ObservableCollection<StandsViewList> InteractList { get; }

        public bool IsEDEvent
        {
            get
            {
                return isEDEvent;
            }
            set
            {
                SetProperty(ref isEDEvent, value, "IsEDEvent");
            }
        }

        /// <summary>
        /// Defaults to true; the constructor turns it off for events whose tipoevento is 954.
        /// </summary>
        private bool isEDEvent = true;

        /// <summary>
        /// Needs a non-null event, because its title color and tipoevento are read straight away.
        /// </summary>
        public QrCodeScanViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
            EventColor = eventoAtual.cortitulos;
            MarketVisitsImage = "marker_multiplo_off.png";
            GetMessageMultiplo = false;
            StandsList = new ObservableCollection<StandsViewList>();
            scanPage = new CustomScanPage();
            // CaptureIn and InitCaptureButton start true so the scan button can be used before any
            // load.
            CaptureIn = true;
            InitCaptureButton = true;
            PontosUsuario = new Fraterno();
            // Set to half the screen width for the visits info area.
            PageSizeInfoVisits = App.ScreenWidth / 2;
            ListSponsors = new List<StandsModel>();
            if (EventoAtual.tipoevento == 954)
            {
                IsEDEvent = false;
            }
        }

        public async Task LoadFraternoPoints()
        {
            // The service is only asked when a connection is available; otherwise PontosUsuario
            // keeps its current value.
            if (await ConnectionsService.VerifyConnect())
            {
                PontosUsuario = await HubService.GetFraternoUserRankingAsync();
            }
            // A null result, or a total of zero or less, is replaced by the last locally backed-up
            // Fraterno.
            if (PontosUsuario == null || PontosUsuario.pontos <= 0)
            {
                PontosUsuario = serviceBackup.ReadLastBackup<Fraterno>();
            }
            // Raised by hand because the auto property sends no change notification.
            OnPropertyChanged("PontosUsuario");
        }

        public override async Task LoadAsync()
        {
            LoadingValues = true;
            await LoadFraternoPoints();
            // Fetched without a connectivity check; a null or empty reply falls back to the
            // backed-up stand list.
            ListSponsors = await HubService.GetStandsAsync();
            if (ListSponsors == null || !ListSponsors.Any())
            {
                ListSponsors = serviceBackup.ReadLastBackup<StandsModel>(true, string.Empty);
            }
            // LoadGrafico counts the possuimultiplo flags before the reset below for tipoevento
            // 954 runs.
            LoadGrafico(ListSponsors);
            LoadSponsorsList(ListSponsors);
            if (EventoAtual.tipoevento == 954)
            {
                // Clears the multiplo flag on all three slots of each row, including the empty
                // placeholder slots of a partial last row.
                foreach (StandsViewList item in StandsList)
                {
                    item.Patrocinador1.possuimultiplo = false;
                    item.Patrocinador2.possuimultiplo = false;
                    item.Patrocinador3.possuimultiplo = false;
                }
            }
            // Raised so the bound grid picks up the flag changes made above.
            OnPropertyChanged("StandsList");
            LoadingValues = false;
        }

        public void LoadGrafico(IEnumerable<StandsModel> listSponsors)
        {
            // Starts as a transparent color, then becomes gray when nothing has been visited or
            // the highlight color otherwise.
            SKColor sKColor = SKColor.Parse("#00FFFFFF");
            // countVisitedStands counts the visited multiplo stands and countTotalStands all multiplo
            // stands; some event codes replace countTotalStands with a fixed total below.
            int countVisitedStands = listSponsors.Count((StandsModel p) => p.lido && p.possuimultiplo);
            int countTotalStands = listSponsors.Count((StandsModel p) => p.possuimultiplo);
            if (EventoAtual.codigoevento == 362)
            {
                countTotalStands = 11;
            }
            if (EventoAtual.codigoevento == 345)
            {
                countTotalStands = 19;
            }
            if (EventoAtual.codigoevento == 742 || EventoAtual.codigoevento == 743)
            {
                countTotalStands = 24;
            }
            // The goal is 70% of the total rounded up: for example, 11 stands give ceil(7.7)
            // = 8. For codes 742 and 743 it is 25% of 24, which is 6.
            int goal = (int)Math.Ceiling(countTotalStands * 0.7);
            if (EventoAtual.codigoevento == 742 || EventoAtual.codigoevento == 743)
            {
                goal = (int)Math.Ceiling(countTotalStands * 0.25);
            }
            serviceBackup.ReadLastBackup<DadosPessoais>();
            float lineSize = 0f;
            // Ring thickness is half the screen width minus 60, divided by 6 or 5 minus the screen
            // density. For example, width 360 and density 2 on iOS give (180 - 60) / 4 = 30.
            if (Device.RuntimePlatform == "iOS")
            {
                lineSize = (App.ScreenWidth / 2 - 60) / (6f - App.ScreenDensity);
            }
            else if (App.ScreenHeight > 690)
            {
                // Screens taller than 690 use the same divisor as iOS. Shorter screens subtract
                // density from 5, which gives a smaller divisor and so a thicker ring.
                lineSize = (App.ScreenWidth / 2 - 60) / (6f - App.ScreenDensity);
            }
            else if (App.ScreenHeight > 620)
            {
                lineSize = (App.ScreenWidth / 2 - 60) / (5f - App.ScreenDensity);
            }
            else
            {
                lineSize = (App.ScreenWidth / 2 - 60) / (5f - App.ScreenDensity);
            }
            // With no visits the gauge shows a single gray entry of 0 against a maximum of 100,
            // which leaves the ring empty.
            if (countVisitedStands == 0)
            {
                sKColor = SKColor.Parse("#D4D4D4");
                // Drawing only happens while the scan page is on top of the stack; from any other
                // page the chart is left as it was.
                if (Navigation.NavigationStack.LastOrDefault() is QrCodeScanPage qrCodeScanPage)
                {
                    graficoAtual = qrCodeScanPage.grafico;
                    graficoAtual.Chart = new RadialGaugeChart
                    {
                        Entries = new Microcharts.Entry[1]
                        {
                            new Microcharts.Entry(0f)
                            {
                                Color = sKColor
                            }
                        },
                        MaxValue = 100f,
                        MinValue = 0f,
                        BackgroundColor = SKColor.Parse("#FFFFFF").WithAlpha(0),
                        Margin = 0f,
                        LineSize = lineSize
                    };
                    graficoAtual.BackgroundColor = Color.Transparent;
                    OpacityGraficoRadial = 1.0;
                }
            }
            else
            {
                sKColor = SKColor.Parse("#AA007A");
                if (Navigation.NavigationStack.LastOrDefault() is QrCodeScanPage qrCodeScanPage2)
                {
                    graficoAtual = qrCodeScanPage2.grafico;
                    // Once the goal is reached, the total is added to the value so it goes past
                    // MaxValue. For example, a goal of 8 out of 11 with 8 visits gives a value of
                    // 19 against a maximum of 8.
                    if (goal <= countVisitedStands)
                    {
                        countVisitedStands += countTotalStands;
                    }
                    graficoAtual.Chart = new RadialGaugeChart
                    {
                        Entries = new Microcharts.Entry[1]
                        {
                            new Microcharts.Entry(countVisitedStands)
                            {
                                Color = sKColor
                            }
                        },
                        MaxValue = goal,
                        MinValue = 0f,
                        BackgroundColor = SKColor.Parse("#FFFFFF").WithAlpha(0),
                        LineSize = lineSize
                    };
                    graficoAtual.AnimationIsRunning("Carregando...");
                    OnPropertyChanged("graficoAtual");
                    graficoAtual.BackgroundColor = Color.Transparent;
                }
                OpacityGraficoRadial = 1.0;
                // Falls back to the BlackCollorDefault resource color when the event has no title
                // color.
                if (string.IsNullOrEmpty(EventColor))
                {
                    Color collor = (Color)Application.Current.Resources["BlackCollorDefault"];
                    EventColor = "#" + collor.ToRgbHex();
                }
            }
            // The countTotalStands > 0 check matters: with no multiplo stands the goal is 0, and
            // 0 <= 0 would otherwise show the gift message.
            if (countTotalStands > 0 && goal <= countVisitedStands)
            {
                MultiploPercent = "Em breve a secretaria executiva do evento entrará em contato para você escolher sua lembrança.";
                MarketVisitsImage = "marker_multiplo.png";
                GetMessageMultiplo = true;
            }
            else
            {
                MultiploPercent = "";
                MarketVisitsImage = "marker_multiplo_off.png";
                GetMessageMultiplo = false;
            }
            // Events whose tipoevento is 954 never show the gift message, whatever the count.
            if (EventoAtual.tipoevento == 954)
            {
                GetMessageMultiplo = false;
            }
            OnPropertyChanged("InteractList");
        }

        /// <summary>
        /// Rebuilds StandsList as rows of three, keeping only stands that have possuistand or
        /// possuimultiplo, and sets each item's grid position, image width and visited look. The
        /// list is cleared first, so calling this again replaces the rows rather than adding to
        /// them.
        /// </summary>
        public void LoadSponsorsList(IEnumerable<StandsModel> listSponsors)
        {
            LoadingValues = true;
            int columnposition = 0;
            int rownumber = 0;
            CaptureIn = true;
            InitCaptureButton = true;
            StandsList.Clear();
            StandsModel patrocinador = new StandsModel();
            StandsModel patrocinador2 = new StandsModel();
            StandsModel patrocinador3 = new StandsModel();
            int num = 0;
            // columnposition is a running index: its value mod 3 picks the slot, and every third
            // item closes the row. For example, 7 stands give two full rows, and item 6 is left in
            // the first slot of a third row.
            foreach (StandsModel item in from c in listSponsors
                where c.possuistand || c.possuimultiplo
                select c)
            {
                item.columnposition = columnposition;
                item.rowposition = rownumber;
                // A third of the screen width less 60: width 360 gives 100, and a stand with both
                // flags then gets a right marker margin of 25.
                item.widthImage = (App.ScreenWidth - 60) / 3;
                if (item.possuimultiplo && item.possuistand)
                {
                    item.makerMargin = new Thickness(0.0, 0.0, item.widthImage / 4, 0.0);
                }
                else
                {
                    item.makerMargin = new Thickness(0.0, 0.0, -7.5, 0.0);
                }
                // Unvisited stands are dimmed to 0.33 opacity and get the opposite pair of color
                // flags.
                if (!item.lido)
                {
                    item.visitastandOpacity = 0.33;
                    item.visitarstandsColor = true;
                    item.visitastandColor = false;
                }
                else
                {
                    item.visitastandOpacity = 1.0;
                    item.visitarstandsColor = false;
                    item.visitastandColor = true;
                }
                if (columnposition % 3 == 0)
                {
                    item.columnposition = 0;
                    patrocinador = item;
                }
                if (columnposition % 3 == 1)
                {
                    item.columnposition = 1;
                    patrocinador2 = item;
                }
                if (columnposition % 3 == 2)
                {
                    item.columnposition = 2;
                    patrocinador3 = item;
                    rownumber++;
                    StandsViewList item2 = new StandsViewList(patrocinador, patrocinador2, patrocinador3);
                    StandsList.Add(item2);
                    patrocinador = new StandsModel();
                    patrocinador2 = new StandsModel();
                    patrocinador3 = new StandsModel();
                }
                num++;
                columnposition++;
            }
            // A partial last row is detected by its first slot having a company name. Its unused
            // slots stay as the empty StandsModel objects created after the last full row.
            if (patrocinador.nomeempresa != null)
            {
                patrocinador.columnposition = 0;
                patrocinador2.columnposition = 1;
                patrocinador3.columnposition = 2;
                // Post-increment, so this row takes the current row number: 2 after two full rows.
                int rowposition = rownumber++;
                patrocinador.rowposition = rowposition;
                patrocinador2.rowposition = rowposition;
                patrocinador3.rowposition = rowposition;
                StandsViewList item3 = new StandsViewList(patrocinador, patrocinador2, patrocinador3);
                StandsList.Add(item3);
            }
            // Same color fallback as in LoadGrafico, for when this method runs on its own.
            if (string.IsNullOrEmpty(EventColor))
            {
                Color collor = (Color)Application.Current.Resources["BlackCollorDefault"];
                EventColor = "#" + collor.ToRgbHex();
            }
        }

        /// <summary>
        /// Opens the scanner after checking camera permission. InitCaptureButton is cleared at
        /// once, so repeated taps do nothing until the flow resets it.
        /// </summary>
        private async Task ExecuteshowQRCODESystemCommand()
        {
            LoadingValues = true;
            if (InitCaptureButton)
            {
                InitCaptureButton = false;
                CaptureIn = false;
                Plugin.Permissions.Abstractions.PermissionStatus status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                // Any status other than Denied goes straight to scanning.
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                {
                    await CaptureCode();
                }
                else
                {
                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                    {
                        bool resultPermission = false;
                        // If the user agrees, the camera permission is requested, and any result
                        // other than Granted opens the app settings. Declining pops the current
                        // page instead.
                        if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar"))
                        {
                            foreach (KeyValuePair<Plugin.Permissions.Abstractions.Permission, Plugin.Permissions.Abstractions.PermissionStatus> permiss in await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera))
                            {
                                if (permiss.Key == Plugin.Permissions.Abstractions.Permission.Camera && permiss.Value != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                {
                                    resultPermission = true;
                                }
                            }
                            if (resultPermission)
                            {
                                Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                            }
                        }
                        else
                        {
                            LoadingValues = false;
                            if (Application.Current.MainPage.Navigation.NavigationStack.Count() > 0)
                            {
                                await Application.Current.MainPage.Navigation.PopAsync();
                            }
                        }
                        InitCaptureButton = true;
                    }
                    // The status is read again after the prompt. If it is still Denied, the
                    // capture and button flags are reset so the user can try again.
                    status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                    {
                        await CaptureCode();
                    }
                    else
                    {
                        CaptureIn = true;
                        InitCaptureButton = true;
                        LoadingValues = false;
                    }
                }
            }
            // Clears the loading flag whichever branch ran.
            LoadingValues = false;
        }

        /// <summary>
        /// Pushes the reused scanner page. The result handler is attached only on the first call,
        /// and only when no scanner page is already on the stack.
        /// </summary>
        public async Task CaptureCode()
        {
            try
            {
                scanPage = QrCodeControl.CaptureQRCODE(scanPage, " ", BarcodeFormat.QR_CODE);
                scanPage.BackgroundColor = Color.Transparent;
                bool visited = false;
                foreach (Page item in Navigation.NavigationStack)
                {
                    if (item.GetType() == typeof(CustomScanPage))
                    {
                        visited = true;
                    }
                }
                if (!initCapture && !visited)
                {
                    scanPage.zxing.OnScanResult += delegate(Result result)
                    {
                        // The handling runs on the main thread because it updates bound
                        // properties, shows alerts and triggers navigation.
                        Device.BeginInvokeOnMainThread(async delegate
                        {
                            try
                            {
                                QRCodeRecept = result.Text;
                                if (!ShowCapture)
                                {
                                    // Scanning is stopped before the code is posted. After a
                                    // successful post, LoadAsync rebuilds the gauge and the grid
                                    // with the new visit.
                                    scanPage.zxing.IsScanning = false;
                                    VibrateCall.Vibrate();
                                    if (await ConnectionsService.VerifyConnect())
                                    {
                                        await HubService.PostStandsAsync(QRCodeRecept);
                                        await LoadAsync();
                                        LoadingValues = false;
                                        InitCaptureButton = true;
                                    }
                                    else
                                    {
                                        await DisplayAlertApp("Aviso", "Não foi possivel registrar sua passagem pelo stand, você não possui conexão com a internet, verifique sua conexão e tente novamente.", "OK");
                                        InitCaptureButton = true;
                                    }
                                }
                            }
                            catch
                            {
                                // Any failure while posting or reloading is reported as an invalid
                                // code, and ShowCapture blocks further results while the alert is
                                // open.
                                ShowCapture = true;
                                await DisplayAlertApp("Aviso!", "Código invalido, tente novamente.", "OK");
                                ShowCapture = false;
                                InitCaptureButton = true;
                                LoadingValues = false;
                            }
                        });
                    };
                    initCapture = true;
                    InitCaptureButton = true;
                    QRCodeRecept = "";
                }
                // Removes the scanner page if it is already on the stack, so the push below does
                // not add it a second time.
                ClearStack(scanPage);
                await Navigation.PushAsync(scanPage);
            }
            catch
            {
                // On failure the button and scanner are re-enabled and the page is removed from
                // the stack.
                initCapture = true;
                InitCaptureButton = true;
                QRCodeRecept = "";
                ClearStack(scanPage);
                scanPage.zxing.IsScanning = true;
                scanPage.IsEnabled = true;
                LoadingValues = false;
            }
            LoadingValues = false;
        }

        private void ClearStack(Page P)
        {
            // Iterates over a copy because RemovePage changes the navigation stack during the
            // loop.
            foreach (Page item in Navigation.NavigationStack.ToList())
            {
                if (item == P)
                {
                    Navigation.RemovePage(item);
                }
            }
        }

        /// <summary>
        /// Opens the detail page of the tapped sponsor. IdImage is matched against each grid slot's
        /// img, and the matching stand's codigocota is then looked up among the grouped sponsor
        /// quotas, read from the backup first and fetched online when the backup is empty.
        /// </summary>
        private async Task ExecuteshowDetailPatrocinadorCommand()
        {
            if (!InitCaptureButton)
            {
                return;
            }
            InitCaptureButton = false;
            LoadingValues = true;
            StandsModel patrocinadorresult = new StandsModel();
            foreach (StandsViewList item in StandsList)
            {
                // A later match overwrites an earlier one; if nothing matches, the result stays a
                // new, empty StandsModel.
                if (item.Patrocinador1.img == IdImage)
                {
                    patrocinadorresult = item.Patrocinador1;
                }
                if (item.Patrocinador2.img == IdImage)
                {
                    patrocinadorresult = item.Patrocinador2;
                }
                if (item.Patrocinador3.img == IdImage)
                {
                    patrocinadorresult = item.Patrocinador3;
                }
            }
            LoadingValues = false;
            // Nothing is pushed when a detail page is already on top of the stack.
            if (Navigation.NavigationStack.Last().BindingContext.GetType() == typeof(DetailPatrocinadorViewModel))
            {
                InitCaptureButton = true;
                return;
            }
            IEnumerable<PatrocinadoresAgrupados> patrocinadoresAgrupadosResult = serviceBackup.ReadLastBackup<PatrocinadoresAgrupados>(true, string.Empty);
            if (!patrocinadoresAgrupadosResult.Any())
            {
                if (await ConnectionsService.VerifyConnect())
                {
                    patrocinadoresAgrupadosResult = await HubService.GetPatrocinadoresAgrupadosAsync();
                }
                else
                {
                    await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.Attt", "OK");
                }
            }
            // The modal only opens when a matching quota is found; otherwise the command ends
            // without any message.
            Cota cotaResult = patrocinadoresAgrupadosResult.SelectMany((PatrocinadoresAgrupados p) => p.cotas).FirstOrDefault((Cota c) => c.codigocota == patrocinadorresult.codigocota);
            if (cotaResult != null)
            {
                await this.PushAsyncModal<DetailPatrocinadorViewModel>(cotaResult, EventoAtual);
            }
            else
            {
                InitCaptureButton = true;
            }
        }

        private async Task ExecuteshowDisplayInfoFraternoCommand()
        {
            await DisplayAlertApp("Informações", "Alguns dos stands presentes no Network Point pontuam no Programa Fraterno, identifique os stands com QR para pontuar.", "OK");
        }

        /// <summary>
        /// Shows the goal computed the same way as in LoadGrafico. With no multiplo stands the
        /// rounded goal is "0", and the text says 70% instead.
        /// </summary>
        private async Task ExecuteshowDisplayInfoMultiploCommand()
        {
            int countVisitedStands = ListSponsors.Count((StandsModel p) => p.lido && p.possuimultiplo);
            int countTotalStandStands = ListSponsors.Count((StandsModel p) => p.possuimultiplo);
            if (EventoAtual.codigoevento == 362)
            {
                countTotalStandStands = 11;
            }
            if (EventoAtual.codigoevento == 345)
            {
                countTotalStandStands = 19;
            }
            if (EventoAtual.codigoevento == 742 || EventoAtual.codigoevento == 743)
            {
                countTotalStandStands = 24;
            }
            string totalMinimo = Math.Ceiling(countTotalStandStands * 0.7).ToString();
            if (totalMinimo == "0")
            {
                totalMinimo = "70%";
            }
            // For codes 742 and 743 the 25% goal replaces the 70% one; 24 stands give 6.
            if (EventoAtual.codigoevento == 742 || EventoAtual.codigoevento == 743)
            {
                totalMinimo = Math.Ceiling(countTotalStandStands * 0.25).ToString();
            }
            await DisplayAlertApp("Informações", "Para este evento você precisa escanear pelo menos " + totalMinimo + " das empresas no 4Interacting Múltiplo para retirar o seu brinde!", "OK");
        }
    }
}
