/*
 * Backs the screen where a user chooses whether to take part in visit-card exchange and whether
 * email and phone are shared. LoadAsync fills the translated texts, reads the saved accept flags
 * from HubService (all three default to true when none come back) and loads personal data, falling
 * back to the last local backup. Both accept commands run ExecuteShowCardAccept, which sends the
 * flags with the user code from the backed-up Login. On a reply containing "SUCESSO" it stores
 * them locally and may move the detail navigation on to MainViewModel. IsAccept and LoadingValues
 * are toggled around each step so the view can reflect work in progress.
 */
using _TALLEMEX.Models;
using _TALLEMEX.UI.Util;
using Plugin.Vibrate.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace _TALLEMEX.ViewModels
{
    public class CustomVisitCardViewModel : BaseViewModel
    {
        #region Atributos
        /// <summary>
        /// Set only in LoadAsync, from TranslateString, together with the two bold text properties
        /// below.
        /// </summary>
        private string _textCustomConfigCard;
        public string TextCustomConfigCard
        {
            get => _textCustomConfigCard;
            set => SetProperty(ref _textCustomConfigCard, value);
        }

        private string _textBoldCustomConfigCard;
        public string TextBoldCustomConfigCard
        {
            get => _textBoldCustomConfigCard;
            set => SetProperty(ref _textBoldCustomConfigCard, value);
        }

        private string _textBoldConfigCard;
        public string TextBoldConfigCard
        {
            get => _textBoldConfigCard;
            set => SetProperty(ref _textBoldConfigCard, value);
        }

        private string _firstAcess;
        public string FirstAcess
        {
            get => _firstAcess;
            set => SetProperty(ref _firstAcess, value);
        }

        private bool _exchangeemailcardaccept;
        public bool Exchangeemailcardaccept
        {
            get => _exchangeemailcardaccept;
            set => SetProperty(ref _exchangeemailcardaccept, value);

        }

        private bool _exchangetelefonecardaccept;
        public bool Exchangetelefonecardaccept
        {
            get => _exchangetelefonecardaccept;
            set => SetProperty(ref _exchangetelefonecardaccept, value);
        }

        /// <summary>
        /// Loaded from exchangecardaccept, but a save sends the command's acceptCard argument
        /// instead of this value.
        /// </summary>
        private bool _exchangecardacceptexchange;
        public bool Exchangecardacceptexchange
        {
            get => _exchangecardacceptexchange;
            set => SetProperty(ref _exchangecardacceptexchange, value);
        }

        /// <summary>
        /// Set to true by LoadAsync and cleared when a save starts. It is set back to true when a
        /// connection check fails, the reply lacks "SUCESSO" or an exception is caught, so after a
        /// successful save it stays false.
        /// </summary>
        private bool _isAccept;
        public bool IsAccept
        {
            get => _isAccept;
            set => SetProperty(ref _isAccept, value);
        }

        /// <summary>
        /// Holds the personal data only when it has a non-empty cartaocor; it is passed on when
        /// opening the card customization page.
        /// </summary>
        private DadosPessoais _userdate;
        public DadosPessoais Userdate
        {
            get => _userdate;
            set => SetProperty(ref _userdate, value);
        }
        #endregion

        #region Carregamento dos Dados
        /// <summary>
        /// Expects HubService to be set, since both loads go through it; LoadingValues stays true
        /// until both have finished.
        /// </summary>
        public override async Task LoadAsync()
        {
            IsAccept = true;
            LoadingValues = true;

            TextCustomConfigCard = TranslateString.TranslateText("Em nossos eventos você pode trocar cartões de visita com os demais participantes, ao utilizar essa função, você permitirá que estes participantes enviem mensagens diretamente através do fenbeLia App.");
            TextBoldCustomConfigCard = TranslateString.TranslateText("escolha abaixo quais dados quer compartilhar com seus contatos e personalize a cor de seu cartão.");
            TextBoldConfigCard = TranslateString.TranslateText("Além disso, ");

            // A null reply means no saved choice, so every flag below falls back to true, with
            // sharing enabled by default.
            AcceptContactUser acceptContactUser = await HubService.GetAcceptContactUserAsync();

            if (acceptContactUser != null)
            {
                Exchangecardacceptexchange = acceptContactUser.exchangecardaccept;
                Exchangeemailcardaccept = acceptContactUser.emailaccept;
                Exchangetelefonecardaccept = acceptContactUser.phoneaccept;
            }
            else
            {
                Exchangecardacceptexchange = true;
                Exchangeemailcardaccept = true;
                Exchangetelefonecardaccept = true;
            }

            // If the service returns nothing, the last locally backed-up personal data is used, so
            // the card can still show offline.
            DadosPessoais dadosPessoais = await HubService.GetDadosPessoaisAsync();
            if (dadosPessoais == null)
                dadosPessoais = serviceBackup.ReadLastBackup<DadosPessoais>();

            // Without a card colour Userdate is left as it was, which is null on a first load.
            if (dadosPessoais != null)
                if (!string.IsNullOrEmpty(dadosPessoais.cartaocor))
                    Userdate = dadosPessoais;

            LoadingValues = false;
        }
        #endregion

        #region Alterar flags de aceite
        /// <summary>
        /// Created once on first access; its canExecute reads IsEnabled, so the button follows the
        /// base view model's enabled state.
        /// </summary>
        ICommand showMainCardAcceptSystem;
        public ICommand ShowMainCardAcceptSystem =>
            showMainCardAcceptSystem ?? (showMainCardAcceptSystem = new Command(async () => await ExecuteShowCardAccept(true), () => IsEnabled));


        /// <summary>
        /// Same as the accept command but passes false, so the saved exchangecardaccept becomes
        /// false while the email and phone flags are kept.
        /// </summary>
        ICommand showMainCardNotAcceptSystem;
        public ICommand ShowMainCardNotAcceptSystem =>
            showMainCardNotAcceptSystem ?? (showMainCardNotAcceptSystem = new Command(async () => await ExecuteShowCardAccept(false), () => IsEnabled));


        /// <summary>
        /// The exchangecardaccept sent is the acceptCard argument, while email and phone come from
        /// the bound properties. The user code is read from the backed-up Login, so a login must
        /// have been saved before this runs.
        /// </summary>
        public async Task ExecuteShowCardAccept(bool acceptCard)
        {
            IsAccept = false;
            LoadingValues = true;

            // Checked before any backup read or server call, so an offline tap only shows an alert
            // and restores the UI flags.
            if (!await ConnectionsService.VerifyConnect())
            {
                await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "OK");
                IsAccept = true;
                LoadingValues = false;
                return;
            }

            try
            {
                Login login = serviceBackup.ReadLastBackup<Login>();

                AcceptContactUser newaccept = new AcceptContactUser()
                {
                    emailaccept = Exchangeemailcardaccept,
                    phoneaccept = Exchangetelefonecardaccept,
                    exchangecardaccept = acceptCard,
                    codigousuario = login.codigousuario
                };

                // The connection is checked again after the call, so a drop during the request is
                // reported as a failed update before the reply is examined.
                string result = await HubService.InsertAcceptsContactUserAsync(newaccept);
                if (!await ConnectionsService.VerifyConnect())
                {
                    await DisplayAlertApp("Aviso", "Não foi possivel atualizar os dados, verifique sua conexão.", "OK");
                    IsAccept = true;
                    LoadingValues = false;
                    return;
                }

                // Success is detected by substring, so any reply text that contains "SUCESSO"
                // counts; any other text is shown to the user after "ERRO:".
                if (result.Contains("SUCESSO"))
                {
                    // The accepted flags are stored locally only after the server reports success.
                    serviceBackup.WriteLastBackup<AcceptContactUser>(newaccept);

                    // The root navigation's top page must be the master-detail MainPage for the
                    // follow-up navigation to happen.
                    var main = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() as View.MainPage;
                    if (main != null)
                    {
                        // Navigation continues only when the detail stack's visible page is bound
                        // to this view model type.
                        if ((main.Detail.Navigation.NavigationStack.LastOrDefault().BindingContext as CustomVisitCardViewModel) != null)
                        {
                            AcessAppRequests request = new AcessAppRequests { firstAcess = true };
                            // The && means the first-access request is written only when this
                            // view's own top page is a CustomVisitCardPage, and the push needs the
                            // write to return non-null.
                            if ((Navigation.NavigationStack.LastOrDefault() as View.CustomVisitCardPage) != null &&
                                serviceBackup.WriteLastBackup<AcessAppRequests>(request) != null)
                            {
                                // The push is issued from the view model of the first page in the
                                // detail stack, so MainViewModel is opened from the bottom of that
                                // stack.
                                BaseViewModel main_page = main.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext as BaseViewModel;
                                if (main_page != null)
                                    await main_page.PushAsync<MainViewModel>(HubService, false, null, true, true);
                            }
                        }
                    }
                    else
                    {
                        // Reached after a successful save when the root top page is not MainPage;
                        // IsAccept is not restored here.
                        LoadingValues = false;
                        await DisplayAlertApp("Aviso", "Não foi possivel atualizar os dados no banco. Tente novamente.", "OK");
                        return;
                    }
                }
                else
                {
                    IsAccept = true;
                    await DisplayAlertApp("Aviso", "Não foi possivel habilitar a troca, verifique sua conexão e tente novamente.\nERRO: " + result, "OK");
                }
            }
            catch (Exception ex)
            {
                IsAccept = true;
                LoadingValues = false;
                await DisplayAlertApp("Aviso", "Erro ao tentar atualizar os dados no banco. Tente novamente.", "OK");
                return;
            }

            // Reached after a reply without "SUCESSO" or after a successful save on the MainPage
            // path.
            LoadingValues = false;
        }

        #endregion

        #region Navegacao
        ICommand executeCardPageCommand;
        public ICommand ExecuteCardPageCommand =>
            executeCardPageCommand ?? (executeCardPageCommand = new Command(async () => await ExecuteCardPage(), () => IsEnabled));

        /// <summary>
        /// Passes Userdate to the customization page, which is null when no card colour was loaded.
        /// </summary>
        async Task ExecuteCardPage()
        {
            await this.PushAsync<CustomizedCardViewModel>(Userdate);
        }
        #endregion

        /// <summary>
        /// Being async void, callers cannot await it, and exceptions here are not returned to them.
        /// It updates the main, master and detail view models in place rather than rebuilding the
        /// whole master-detail page.
        /// </summary>
        public async void TrocaEventosApp(Eventos eventoAtual)
        {
            MasterDetailPage masterPage = GetMaster();
            var _MainPage = masterPage as View.MainPage;
            if (_MainPage != null)
            {
                MainViewModel mainPage = _MainPage.BindingContext as MainViewModel;
                mainPage.HubService = HubService;
                mainPage.HubServiceMain = HubService;
                mainPage.EventColor = eventoAtual.cortitulos;
                // Raised on this view model, not on the MainViewModel whose EventColor was just
                // set.
                OnPropertyChanged("EventColor");

                _MainPage.EventoAtual = eventoAtual;

                var _MasterPage = masterPage.Master as View.MasterPage;
                if (_MasterPage != null)
                {
                    MasterViewModel mastersPage = _MasterPage.BindingContext as MasterViewModel;

                    mastersPage.HubService = HubService;
                    mastersPage.EventoAtual = eventoAtual;
                    mastersPage.EventColor = eventoAtual.cortitulos;
                    mastersPage.EventLogo = eventoAtual.logotema;
                    // The menu is rebuilt for the new event after its colour and logo have been
                    // copied over.
                    mastersPage.ShowMenu(eventoAtual);
                }

                // Year > 1 excludes an unset DateTime. For an event 40 days away, the start minus
                // 30 days is 10 days ahead, so the information page is used; at 30 days or less,
                // or once started, the detail page is used.
                if (eventoAtual.DataInicio.Year > 1 &&
                    eventoAtual.DataInicio.Date.AddDays(-30) <= DateTime.Now.Date)
                {
                    // An existing DetailPage at the bottom of the detail stack is reused and only
                    // its bound data is replaced.
                    var detailPage = masterPage.Detail.Navigation.NavigationStack.FirstOrDefault() as View.DetailPage;
                    if (detailPage != null)
                    {
                        if (!string.IsNullOrEmpty(eventoAtual.cortitulos))
                            detailPage.detailButton.BackgroundColor = Xamarin.Forms.Color.FromHex(eventoAtual.cortitulos);

                        DetailViewModel page = detailPage.BindingContext as DetailViewModel;
                        page.EventoAtual = eventoAtual;
                        page.HubService = HubService;
                        page.EventColor = eventoAtual.cortitulos;
                        OnPropertyChanged("EventoAtual");
                    }
                    else
                    {
                        // FromHex needs a value, so a missing title colour is filled with the
                        // GrayBarCollorDefault resource as "#" plus its hex. This also changes the
                        // event object passed in.
                        if (string.IsNullOrEmpty(eventoAtual.cortitulos))
                            eventoAtual.cortitulos = $"#{((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex()}";

                        _MainPage.Detail = new NavigationPage(new View.DetailPage()
                        {
                            BindingContext = new DetailViewModel(eventoAtual) { LoadingValues = true }
                        })
                        { BarBackgroundColor = Xamarin.Forms.Color.FromHex(eventoAtual.cortitulos) };
                        // The new view model is created with LoadingValues true and loaded here,
                        // once it is in the new navigation stack.
                        await (_MainPage.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext as DetailViewModel).LoadAsync();
                    }
                }
                else
                {
                    // Same reuse-or-rebuild logic as the detail branch, for events more than 30
                    // days away or with an unset start date.
                    var informacoesPage = masterPage.Detail.Navigation.NavigationStack.FirstOrDefault() as View.InformacoesPage;
                    if (informacoesPage != null)
                    {
                        InformacoesViewModel page = informacoesPage.BindingContext as InformacoesViewModel;
                        page.EventoAtual = eventoAtual;
                        page.HubService = HubService;
                        page.EventColor = eventoAtual.cortitulos;
                        OnPropertyChanged("EventoAtual");
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(eventoAtual.cortitulos))
                            eventoAtual.cortitulos = $"#{((Color)Application.Current.Resources["GrayBarCollorDefault"]).ToRgbHex()}";

                        _MainPage.Detail = new NavigationPage(new View.InformacoesPage()
                        {
                            BindingContext = new InformacoesViewModel(eventoAtual) { LoadingValues = true }
                        })
                        { BarBackgroundColor = Xamarin.Forms.Color.FromHex(eventoAtual.cortitulos) };

                        await (_MainPage.Detail.Navigation.NavigationStack.FirstOrDefault().BindingContext as InformacoesViewModel).LoadAsync();
                    }
                }
            }
        }

    }
}
