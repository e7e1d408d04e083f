/*
 * Shows the participating stands the user has already scanned and the user's progress toward a
 * prize, and handles QR scanning of new stands. LoadAsync gets the stands from the hub service, or
 * from the last backup if the service returns none. It arranges the read stands in rows of three,
 * writes a progress message and animates a radial gauge on the open page. ShowQRCODESystem checks
 * camera permission and connectivity, then CaptureCode pushes a reused scan page whose
 * OnScanResult posts the code and reloads this view or opens the stands list. InitCaptureButton is
 * a shared guard: each command runs only while it is true and sets it false, and the later flows
 * set it true again.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Models.ListViews;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Util;
using _TALLEMEX.View;
using Microcharts;
using Microcharts.Forms;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SkiaSharp;
using System;
using System.Net.Http.Headers;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing;
using Entry = Microcharts.Entry;

namespace _TALLEMEX.ViewModels
{
    public class InteractMultiploViewModel : BaseViewModel
    {
        /// <summary>
        /// Set from the view to the img of the tapped stand; ExecuteshowDetailPatrocinadorCommand
        /// compares it with each cell of InteractList.
        /// </summary>
        string idImage;
        string multiploMessage;
        string multiploPercent;
        /// <summary>
        /// Serves as the gauge animation counter: LoadAsync resets it to 0 and raises it by 1 per
        /// frame.
        /// </summary>
        float multiploMyPoints;
        string qRCodeRecept;
        string columnIndex;
        public double opacityGraficoRadial = 0;
        public bool initCaptureButton = true;
        /// <summary>
        /// Becomes true after the first subscription in CaptureCode, so the reused scanPage never
        /// gets OnScanResult attached twice.
        /// </summary>
        bool initCapture = false;
		/// <summary>
		/// True while a scan result is being handled, so further results from the scanner are
		/// ignored until it is reset.
		/// </summary>
		bool ShowCapture;
		/// <summary>
		/// Created once in the constructor and reused by every CaptureCode call, so the handler
		/// subscription carries over between scans.
		/// </summary>
		CustomScanPage scanPage;
        bool captureIn = true;
        ICommand showDetailPatrocinador;
        ICommand showQRCODESystem;
        public ObservableCollection<StandsViewList> InteractList { get; }
        public string IdImage { get => idImage; set => SetProperty(ref idImage, value); }
        public string MultiploMessage { get => multiploMessage; set => SetProperty(ref multiploMessage, value); }
        public string MultiploPercent { get => multiploPercent; set => SetProperty(ref multiploPercent, value); }
        public float MultiploMyPoints { get => multiploMyPoints; set => SetProperty(ref multiploMyPoints, value); }
        public string QRCodeRecept { get => qRCodeRecept; set => SetProperty(ref qRCodeRecept, value); }
        public string ColumnIndex { get => columnIndex; set => SetProperty(ref columnIndex, value); }
        Eventos EventoAtual { get; set; }
        ChartView graficoAtual { get; set; }
        public double OpacityGraficoRadial { get => opacityGraficoRadial; set => SetProperty(ref opacityGraficoRadial, value); }
        public bool InitCaptureButton { get => initCaptureButton; set => SetProperty(ref initCaptureButton, value); }
        public bool CaptureIn { get => captureIn; set => SetProperty(ref captureIn, value); }
        public InteractMultiploViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
            MultiploMessage = "Leia o QR Code das empresas que você conversar, a cada visita você ganha pontos para retirar um brinde na Secretaria Executiva.";
            InteractList = new ObservableCollection<StandsViewList>();
            scanPage = new CustomScanPage();
            CaptureIn = true;
            MultiploMyPoints = 0;
            InitCaptureButton = true;
        }

        /// <summary>
        /// Resets the guard flags first, so the buttons work again when this reload follows a scan.
        /// </summary>
        public async override Task LoadAsync()
        {
            CaptureIn = true;
            InitCaptureButton = true;
            InteractList.Clear();
            LoadingValues = true;
            // The network result is preferred; a null or empty list falls back to the last stored
            // backup.
            var patrocinadoresapi = await HubService.GetStandsAsync();
            if (patrocinadoresapi == null || !patrocinadoresapi.Any())
                patrocinadoresapi = serviceBackup.ReadLastBackup<StandsModel>(true);

            // Personal data uses the reverse order: backup first, and the network only when the
            // backup has no badge name (nomecracha), which the messages below use.
            var dadospessoais = serviceBackup.ReadLastBackup<DadosPessoais>();
            if (dadospessoais == null || string.IsNullOrEmpty(dadospessoais.nomecracha))
                dadospessoais = await HubService.GetDadosPessoaisAsync();

            LoadingValues = false;
            // i counts the placed stands and picks the column through i % 3; control is the row
            // number and advances after each full row.
            int i = 0, control = 0;
            StandsModel p1 = new StandsModel(), p2 = new StandsModel(), p3 = new StandsModel();
            int index = 0;
            // Example: five read stands give one full row of three, then p1 and p2 hold the fourth
            // and fifth while p3 stays an empty model until the flush after the loop.
            foreach (var p in patrocinadoresapi.Where(c => c.possuimultiplo && c.lido))
            {
                p.columnposition = i;
                p.rowposition = control;
                p.visitastandOpacity = 1;
                p.visitastandColor = true;
                p.visitarstandsColor = false;
                if (i % 3 == 0)
                {
                    p.columnposition = 0;
                    p1 = p;
                }

                if (i % 3 == 1)
                {
                    p.columnposition = 1;
                    p2 = p;
                }

                if (i % 3 == 2)
                {
                    p.columnposition = 2;
                    p3 = p;
                    control++;
                    InteractList.Add(new StandsViewList(p1, p2, p3));
                    // Fresh placeholders keep rows from sharing objects; a null nomeempresa on p1
                    // marks that no stand is pending.
                    p1 = new StandsModel();
                    p2 = new StandsModel();
                    p3 = new StandsModel();
                }
                index++;
                i++;
            }
            // Adds the partial last row when the count is not a multiple of three; with exactly
            // three stands p1 is a new empty model here and nothing more is added.
            if (p1.nomeempresa != null)
            {
                p1.columnposition = 0;
                p2.columnposition = 1;
                p3.columnposition = 2;
                p1.rowposition = p2.rowposition = p3.rowposition = control++;
                InteractList.Add(new StandsViewList(p1, p2, p3));
            }

            // Transparent default, replaced by grey, teal or green in the branches below.
            var color2 = SKColor.Parse("#00FFFFFF");

            // Participating stands already read, against all participating stands on the next
            // line.
            var qntPatrocinadoresComMultiplos = patrocinadoresapi.Where(p => p.lido && p.possuimultiplo).Count();
            var qntPatrocinadoresMultiplos = patrocinadoresapi.Where(p => p.possuimultiplo).Count();
            // With no visits the gauge is set at once to a single zero entry in grey, but only if
            // the top page is InteractMultiploPage.
            if (qntPatrocinadoresComMultiplos == 0)
            {
                color2 = SKColor.Parse("#D4D4D4");
                MultiploPercent = $"{dadospessoais.nomecracha} você ainda não visitou nenhuma empresa no Interact Múltiplo!";
                var pageAberta = Navigation.NavigationStack.LastOrDefault() as InteractMultiploPage;
                if (pageAberta != null)
                {
                    graficoAtual = pageAberta.grafico;
                    graficoAtual.Chart = new RadialGaugeChart { Entries = new[] { new Entry(0) { Color = color2 } }, MaxValue = 100, MinValue = 0, BackgroundColor = SKColor.Parse("#FFFFFF").WithAlpha(0) };
                    graficoAtual.BackgroundColor = Color.Transparent;
                    OpacityGraficoRadial = 1;
                }

            }
            else
            {
                // The goal is 70% of participating stands, rounded up: with 4 stands it is
                // ceil(2.8) = 3. With 2 read the message asks for 1 more in teal; with 3 or 4 read
                // it says to collect the prize, in green.
                var porcent = (int)Math.Ceiling((qntPatrocinadoresMultiplos * 0.7));

                if (porcent > qntPatrocinadoresComMultiplos)
                {

                    color2 = SKColor.Parse("#0b8593");
                    MultiploPercent = $"{dadospessoais.nomecracha}, você visitou {qntPatrocinadoresComMultiplos} de {qntPatrocinadoresMultiplos} empresas, visite mais {porcent - qntPatrocinadoresComMultiplos} empresas para garantir seu brinde.";
                }
                else
                {
                    MultiploPercent = $"{dadospessoais.nomecracha}, você visitou {qntPatrocinadoresComMultiplos} de {qntPatrocinadoresMultiplos} empresas, agora já pode passar na Secretaria Executiva para retirar seu brinde.";
                    color2 = SKColor.Parse("#7BC043");
                }
            }

            // The gauge is animated only when this view's page is on top of the stack.
            var pageAtual = Navigation.NavigationStack.LastOrDefault() as InteractMultiploPage;
            if (pageAtual != null)
            {
                graficoAtual = pageAtual.grafico;
                // When every participating stand is read the loop bound rises by 4: with 4 of 4
                // the counter runs 0 to 8 against a MaxValue of 7.
                if (qntPatrocinadoresMultiplos == qntPatrocinadoresComMultiplos)
                {
                    qntPatrocinadoresComMultiplos += 4;
                }
                MultiploMyPoints = 0;
                // Each step replaces the chart with the next value and waits 50 ms, so with 2 read
                // the values 0, 1 and 2 are drawn over about 150 ms; the loop leaves
                // MultiploMyPoints at the bound plus one.
                while (MultiploMyPoints <= qntPatrocinadoresComMultiplos)
                {
                    graficoAtual.Chart = new RadialGaugeChart
                    {
                        Entries = new[] {
                               new Entry(MultiploMyPoints)
                               {
                                   Color = color2
                               }
                           },
                        MaxValue = qntPatrocinadoresMultiplos + 3,
                        MinValue = 0,
                        BackgroundColor = SKColor.Parse("#FFFFFF").WithAlpha(0)
                    };
                    await Task.Delay(50);
                    OnPropertyChanged(nameof(graficoAtual));

                    MultiploMyPoints++;
                }
                graficoAtual.BackgroundColor = Color.Transparent;
                OpacityGraficoRadial = 1;
            }

            // Falls back to the app's default color resource, as a hex string, when no event color
            // is set.
            if (string.IsNullOrEmpty(EventColor))
            {
                var corPadrao = (Color)Application.Current.Resources["BlackCollorDefault"];
                EventColor = "#" + corPadrao.ToRgbHex();
            }

            OnPropertyChanged(nameof(InteractList));
            LoadingValues = false;
        }
        /// <summary>
        /// Whether the command can run follows IsEnabled.
        /// </summary>
        public ICommand ShowDetailPatrocinador
        {
            get
            {
                return showDetailPatrocinador ??
                (showDetailPatrocinador = new Command(async () => await ExecuteshowDetailPatrocinadorCommand(), () => { return IsEnabled; }));
            }
        }
        private async Task ExecuteshowDetailPatrocinadorCommand()
        {
            // The guard is cleared here and not restored in this method; LoadAsync and the scan
            // flows set it back to true.
            if (InitCaptureButton)
            {
                InitCaptureButton = false;
                LoadingValues = true;
                var id = IdImage;
                StandsModel patrocinadorresult = new StandsModel();
                // Checks all three cells of every row, so a later match overwrites an earlier one;
                // with no match the empty model's codigocota is used in the lookup below.
                foreach (var p in InteractList)
                {
                    if (p.Patrocinador1.img == id)
                        patrocinadorresult = p.Patrocinador1;

                    if (p.Patrocinador2.img == id)
                        patrocinadorresult = p.Patrocinador2;

                    if (p.Patrocinador3.img == id)
                        patrocinadorresult = p.Patrocinador3;
                }

                LoadingValues = false;
                // Keeps a second detail modal from opening when one is already on top.
                if (Navigation.NavigationStack.Last().BindingContext.GetType() == typeof(DetailPatrocinadorViewModel))
                    return;

                // The detail page gets the cota from the grouped sponsors backup with the same
                // codigocota, or null if none matches.
                var cota = serviceBackup.ReadLastBackup<PatrocinadoresAgrupados>(true).SelectMany(p => p.cotas).FirstOrDefault(c => c.codigocota == patrocinadorresult.codigocota);
                await PushAsyncModal<DetailPatrocinadorViewModel>(cota, EventoAtual);
            }
        }

        public ICommand ShowQRCODESystem
        {
            get
            {
                return showQRCODESystem ??
                (showQRCODESystem = new Command(async () => await ExecuteshowQRCODESystemCommand()));
            }
        }
        private async Task ExecuteshowQRCODESystemCommand()
        {
            if (InitCaptureButton)
            {
                // Both flags drop before the permission checks; each path that does not reach
                // CaptureCode raises them again.
                CaptureIn = false;
                InitCaptureButton = false;
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                // Any status other than Denied, unknown included, goes straight to the
                // connectivity check.
                if (status != PermissionStatus.Denied)
                {
                    if (await ConnectionsService.VerifyConnect())
                        await CaptureCode();
                    else
                    {
                        await DisplayAlertApp("Aviso", "Verifique sua conexão, não é possivel escanear o qr-code no modo off-line.", "OK");
                        CaptureIn = true;
                        InitCaptureButton = true;
                    }
                }
                else
                {
                    if (status == PermissionStatus.Denied)
                    {
                        bool resultPermission = false;
                        // On accept, camera permission is requested, and if it is not granted the
                        // app settings open; on decline, the main page's navigation pops one page.
                        if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua camera.", "Permitir", "Voltar"))
                        {
                            var resultPermissionDict = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                            foreach (var p in resultPermissionDict)
                            {
                                if (p.Key == Permission.Camera && p.Value != PermissionStatus.Granted)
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
                            if (Application.Current.MainPage.Navigation.NavigationStack.Count() > 0)
                            {
                                await Application.Current.MainPage.Navigation.PopAsync();
                            }
                        }
                        // The status is read again after the dialog or the settings, so a grant
                        // made there lets scanning go on in the same tap.
                        status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                        if (status != PermissionStatus.Denied)
                        {
                            if (await ConnectionsService.VerifyConnect())
                                await CaptureCode();
                            else
                            {
                                await DisplayAlertApp("Aviso", "Verifique sua conexão, não é possivel escanear o qr-code no modo off-line.", "OK");
                                CaptureIn = true;
                                InitCaptureButton = true;
                            }
                        }
                        else
                        {
                            CaptureIn = true;
                            InitCaptureButton = true;
                        }
                    }
                }
            }
        }

		public async Task CaptureCode()
		{
			try
			{
                // The page returned by QrCodeControl replaces the field and is the one used from
                // here on.
                scanPage = QrCodeControl.CaptureQRCODE(scanPage, " ");
				scanPage.BackgroundColor = Color.Transparent;
				var isScanPageOpen = false;
				HubService.EventoAtual();

				// Checks whether a scan page is already on the navigation stack.
				foreach (var p in Navigation.NavigationStack)
				{
					if (p.GetType() == typeof(CustomScanPage))
						isScanPageOpen = true;
				}
				// First-time setup only: attach the result handler and clear the last code.
				if (!(initCapture) && !isScanPageOpen)
				{
					scanPage.zxing.OnScanResult += OnScanResult;
					InitCaptureButton = true;
					initCapture = true;
					QRCodeRecept = "";
					ClearStack(scanPage);
					scanPage.zxing.IsScanning = true;
					scanPage.IsEnabled = true;
				}
				// Removes any copy of this page already on the stack before pushing, so it sits
				// once, on top.
				ClearStack(scanPage);
				await Navigation.PushAsync(scanPage);
			}
			catch
			{
				// On failure the state is reset so the next tap can try again.
				InitCaptureButton = true;
				initCapture = true;
				QRCodeRecept = "";
				ClearStack(scanPage);
				scanPage.zxing.IsScanning = true;
				scanPage.IsEnabled = true;
			}

		}
		private void ClearStack(Page P)
        {
            // The stack is copied to a list first because RemovePage changes it during the loop.
            foreach (var item in Navigation.NavigationStack.ToList())
            {
                if (item == P)
                    Navigation.RemovePage(item);
            }
        }

        void OnScanResult(Result result)
        {
            // The scanner callback may run off the UI thread, so the handling is moved to the main
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    QRCodeRecept = result.Text;
                    // Stops scanning and blocks more results while this one is handled.
                    if (!ShowCapture)
                    {
                        scanPage.zxing.IsScanning = false;
                        if (!string.IsNullOrEmpty(QRCodeRecept))
                        {
                            ShowCapture = true;
                            VibrateCall.Vibrate();

                            if (await ConnectionsService.VerifyConnect())
                            {
                                // Only the last path segment of the code is posted: a code ending
                                // in "/abc" sends "abc". A reply containing MULTIPLO reloads this
                                // view, STAND opens the stands page, and anything else is shown as
                                // is.
                                var retorno = await HubService.PostStandsAsync(QRCodeRecept.Split('/').Last());

                                if (retorno.ToUpper().Contains("MULTIPLO"))
                                    await LoadAsync();
                                else if (retorno.ToUpper().Contains("STAND"))
                                    await PushAsync<StandsViewModel>(EventoAtual);
                                else
                                    await DisplayAlertApp("Aviso", retorno, "OK");

                                // Both flags are reset after each outcome so the next scan is
                                // handled.
                                InitCaptureButton = true;
                                ShowCapture = false;
                                return;

                            }

                            // Offline path: nothing is posted, and the flags are reset after the
                            // alert.
                            await DisplayAlertApp("Aviso", "Não foi possivel registrar sua passagem pelo múltiplo, você não possui conexão com a internet, verifique sua conexão e tente novamente.", "OK");
                            InitCaptureButton = true;
                            ShowCapture = false;



                        }
                    }
                }
                catch (Exception ex)
                {
                    // ShowCapture stays true during the alert so results arriving meanwhile are
                    // ignored, then both flags reset.
                    ShowCapture = true;
                    await DisplayAlertApp("Aviso!", $"Não foi possivel registrar sua passagem pelo múltiplo, tente novamente.\n{ex.Message}", "OK");
                    ShowCapture = false;
                    InitCaptureButton = true;
                }
            });

        }
    }
}
