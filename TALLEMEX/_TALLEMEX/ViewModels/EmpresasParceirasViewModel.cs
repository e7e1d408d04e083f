/*
 * Builds the partner-company screen in code. It fetches sponsors grouped by tier, and if the
 * service returns none it falls back to the last local backup. Each tier is laid out as a heading
 * and a three-column grid of rounded logo tiles, with the company name under each tile, and the
 * finished StackLayout is published as the single item of viewPage. Tapping a logo opens the
 * detail page modally and sets IsPatOpen, so later LoadAsync calls keep the existing layout
 * instead of rebuilding it. IsEnableClick and IsVisibleStack gate taps and visibility while
 * loading or navigating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using _TALLEMEX.Models;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class EmpresasParceirasViewModel : BaseViewModel
    {
        #region commands, collections e variaveis

        /// <summary>
        /// Root layout filled by PopulateGrid; the same instance is reused across loads.
        /// </summary>
        public StackLayout StackPage;

        private bool isEnableClick;

        private bool isVisibleStack;

        /// <summary>
        /// Outside the constructor this class only sets it to true, so once a detail page has
        /// opened, LoadAsync stops rebuilding the layout.
        /// </summary>
        private bool isPatOpen;

        public Command<Cota> ShowDetailPatrocinador { get; }

        /// <summary>
        /// After each PopulateGrid this holds exactly one item, StackPage.
        /// </summary>
        public ObservableCollection<Xamarin.Forms.View> viewPage { get; }

        #endregion

        #region propertys

        public bool IsEnableClick
        {
            get { return isEnableClick; }
            set
            {
                SetProperty(ref isEnableClick, value);
            }
        }

        public bool IsVisibleStack
        {
            get { return isVisibleStack; }
            set
            {
                SetProperty(ref isVisibleStack, value);
            }
        }

        public bool IsPatOpen {
            get { return isPatOpen; }
            set {
                SetProperty(ref isPatOpen, value);
            }
        }

        #endregion


        public EmpresasParceirasViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
            IsPatOpen = false;
            StackPage = new StackLayout();
            ShowDetailPatrocinador = new Command<Cota>(async (Cota patrocinador) => await ExecuteShowDetailPatrocinadorCommand(patrocinador));
            viewPage = new ObservableCollection<Xamarin.Forms.View>();
            IsVisibleStack = false;
        }

        /// <summary>
        /// Rebuilds only while no detail page has been opened; in every case it shows the stack and
        /// enables taps afterwards.
        /// </summary>
        public override async Task LoadAsync()
        {
            if (!IsPatOpen) {
                // PopulateGrid only appends, so clearing first keeps the title and grids from
                // being duplicated.
                StackPage.Children.Clear();
                await PopulateGrid();
            }
            IsVisibleStack = true;
            IsEnableClick = true;
        }

        public async Task PopulateGrid()
        {
            // The stack is hidden while it is being built; LoadAsync shows it again once
            // PopulateGrid returns.
            LoadingValues = true;
            IsEnableClick = true;
            IsVisibleStack = false;
            IEnumerable<PatrocinadoresAgrupados> patrocinadoresLista;
            
            patrocinadoresLista = await HubService.GetPatrocinadoresAgrupadosAsync();

            // An empty service result falls back to the last saved backup.
            if (!patrocinadoresLista.Any())
            {
                patrocinadoresLista = serviceBackup.ReadLastBackup<PatrocinadoresAgrupados>(true);
            }

            // Tile side is a third of the shorter screen dimension after subtracting 60; for a 360
            // x 640 portrait screen it is (360 - 60) / 3 = 100.
            double width;
            if (App.ScreenHeight > App.ScreenWidth)
                width = (App.ScreenWidth - 60) / 3;
            else
                width = (App.ScreenHeight - 60) / 3;

            var lblTituloPage = new Label { Text = TranslateString.TranslateText("Empresas parceiras"), Style = (Style)Application.Current.Resources["TitlePageLabelStyle"] };
            StackPage.Children.Add(lblTituloPage);

            if (patrocinadoresLista != null)
            {
                // Tiers are shown in ascending ordem.
                foreach (var patrocinadores in patrocinadoresLista.OrderBy(x => x.ordem))
                {
                    // Column and row positions restart for each tier, so every tier's grid begins
                    // at cell (0,0).
                    var posX = 0;
                    var posY = 0;

                    // The tier heading shows nometipocota with every "CHRO" substring removed.
                    Label lblNomeGrupoEmpresa = new Label() { Text = patrocinadores.nometipocota.Replace("CHRO", ""), Style = (Style)Application.Current.Resources["TitleTextSemiBoldStyle"] };
                    var gd = new Grid { ColumnSpacing = 15 };
                    // The first row and columns are created before any tile is placed.
                    CriarDefinicoesLinhaColuna(gd);

                    StackPage.Children.Add(lblNomeGrupoEmpresa);

                    foreach (var patrocinador in patrocinadores.cotas)
                    {
                        if (patrocinadores.cotas.Count > 0)
                        {
                            // After three tiles a new row is started; with 7 sponsors, tiles 0–2
                            // go to row 0, tiles 3–5 to row 1 and tile 6 to row 2.
                            if (posX == 3)
                            {
                                gd.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                                posY++;
                                posX = 0;
                            }

                            // Square logo tile of the computed side with no retries; generica.png
                            // shows while the logo loads and when it fails, and the image is
                            // rounded with a grey border.
                            var imgPat = new CachedImage()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.White,
                                VerticalOptions = LayoutOptions.Start,
                                RetryCount = 0,
                                DownsampleToViewSize = false,
                                RetryDelay = 250,
                                HeightRequest = width,
                                WidthRequest = width,
                                BitmapOptimizations = true,
                                Source = patrocinador.logo,
                                LoadingPlaceholder = (ImageSource)("generica.png"),
                                ErrorPlaceholder = (ImageSource)("generica.png"),
                                Transformations = new List<FFImageLoading.Work.ITransformation>
                                {
                                    new RoundedTransformation { Radius = 15, BorderHexColor="#C8C8C8", BorderSize = 5}
                                }
                            };

                            // A single tap sends this sponsor to ShowDetailPatrocinador as the
                            // command parameter.
                            var tgr = new TapGestureRecognizer() { NumberOfTapsRequired = 1, Command = ShowDetailPatrocinador, CommandParameter = patrocinador };

                            imgPat.GestureRecognizers.Add(tgr);
                            
                            var lblCidadePat = new Label()
                            {
                                TextColor = Color.FromHex("#A8A8A8"),
                                Text = patrocinador.nomeempresa,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Start,
                                Style = (Style)Application.Current.Resources["LegendsRegularMicroStyle"]
                            };

                            var stackFinalPat = new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Children =
                                {
                            imgPat,
                            lblCidadePat
                        }
                            };

                            // Places the tile at column posX and row posY.
                            gd.Children.Add(stackFinalPat, posX, posY);
                            posX++;
                        };
                    }

                    StackPage.Children.Add(gd);
                }
                // viewPage is emptied and refilled, and the change is raised by name so the view
                // picks up the rebuilt layout.
                viewPage.Clear();
                viewPage.Add(StackPage);
                OnPropertyChanged("viewPage");
                LoadingValues = false;
            }
            else
            {
                // Reached only when the list is null; an explanatory message replaces the grids.
                var lblTxtEmpty = new Label() { TextColor = Color.FromHex("#A8A8A8"), 
                    Text = TranslateString.TranslateText("Não foi possivel encontrar as empresas parceiras desse evento, tente novamente mais tarde."), 
                    HorizontalOptions = LayoutOptions.StartAndExpand, 
                    VerticalOptions = LayoutOptions.CenterAndExpand, 
                    HorizontalTextAlignment = TextAlignment.Start, 
                    VerticalTextAlignment= TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["CommonTextSemiBoldStyle"] 
                };

                StackPage.Children.Add(lblTxtEmpty);
                viewPage.Clear();
                viewPage.Add(StackPage);
                OnPropertyChanged("viewPage");
                LoadingValues = false;
            }
        }

        /// <summary>
        /// Uses the same tile-width formula as PopulateGrid, so each column matches the logo size.
        /// Every call appends three fixed-width columns and one star-height row.
        /// </summary>
        void CriarDefinicoesLinhaColuna(Grid grid)
        {
            double width;
            if (App.ScreenWidth < App.ScreenHeight)
                width = (App.ScreenWidth - 60) / 3;
            else
                width = (App.ScreenHeight - 60) / 3;

            for (var i = 0; i < 3; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
            }

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        }

        /// <summary>
        /// The stack is hidden during navigation and shown again afterwards. The page opens only
        /// when taps are enabled and a sponsor was passed.
        /// </summary>
        private async Task ExecuteShowDetailPatrocinadorCommand(Cota patrocinador)
        {
            IsVisibleStack = false;

            if (IsEnableClick && patrocinador != null)
            {
                await PushAsyncModal<DetailPatrocinadorViewModel>(patrocinador, EventoAtual);
                // Set only after the awaited modal push returns.
                IsPatOpen = true;               
            }
            IsVisibleStack = true;
        }
    }
}
