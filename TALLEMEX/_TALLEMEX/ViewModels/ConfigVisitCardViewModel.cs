/*
 * View model for a visiting-card settings screen. It loads three card-exchange flags (exchange
 * enabled, share email, share phone) from the hub service, falling back to the last local backup
 * and then to all-true defaults, and it fills phone, badge name and email from the personal data
 * given to the constructor. LoadAsync must run before ExecuteShowCardAccept, because IsConnected
 * starts false and that method sends nothing while it stays false. ExecuteShowCardAccept checks
 * the badge name, sends the flags and any changed contact data, then pops the page. Opening the
 * customizer or the image popup sets IsBackPage, so the next LoadAsync skips the connection check
 * and the server reload, and toggled flags survive the return.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Services;
using _TALLEMEX.View;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace _TALLEMEX.ViewModels
{
    public class ConfigVisitCardViewModel : BaseViewModel
    {
        /// <summary>
        /// Stays null until the first LoadAsync fetches it. When it is non-null, a later LoadAsync
        /// rereads Userdate from the backup.
        /// </summary>
        public AcceptContactUser acceptUser;
        private bool exchangeemailcardaccept;
        private bool isConnected;
        private bool exchangetelefonecardaccept;
        public bool Exchangeemailcardaccept
        {
            get => exchangeemailcardaccept;
            set => SetProperty(ref exchangeemailcardaccept, value);
        }
        public bool IsConnected
        {
            get => isConnected;
            set => SetProperty(ref isConnected, value);
        }
        public bool Exchangetelefonecardaccept
        {
            get => exchangetelefonecardaccept;
            set => SetProperty(ref exchangetelefonecardaccept, value);
        }

        /// <summary>
        /// Chooses which button and caption texts are shown, both in LoadAsync and after a save.
        /// </summary>
        private bool exchangecardacceptexchange;
        private string buttonCardAccept;
        private string textCardAccept;
        private bool isClosing;
        private bool isBackPage;
        private string textoConfigCard;
        private string telefone;
        private string nomecracha;
        private string email;

        public bool Exchangecardacceptexchange
        {
            get => exchangecardacceptexchange;
            set => SetProperty(ref exchangecardacceptexchange, value);
        }
        public string ButtonCardAccept
        {
            get => buttonCardAccept;
            set => SetProperty(ref buttonCardAccept, value);
        }
        public string TextCardAccept
        {
            get => textCardAccept;
            set => SetProperty(ref textCardAccept, value);
        }
        public bool IsClosing
        {
            get => isClosing;
            set => SetProperty(ref isClosing, value);
        }
        public bool IsBackPage
        {
            get => isBackPage;
            set => SetProperty(ref isBackPage, value);
        }
        public string TextoConfigCard
        {
            get => textoConfigCard;
            set => SetProperty(ref textoConfigCard, value);
        }
        public string Telefone
        {
            get => telefone;
            set => SetProperty(ref telefone, value);
        }
        public string NomeCracha
        {
            get => nomecracha;
            set => SetProperty(ref nomecracha, value);
        }
        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public ICommand ExchangePhoneAcceptSelectedCommand { get; }
        public ICommand ExchangeEmailAcceptSelectedCommand { get; }


        private Thickness marginGradient1;
        public Thickness MarginGradient1
        {
            get => marginGradient1;
            set => SetProperty(ref marginGradient1, value);
        }
        private Thickness marginColorCardStack;
        public Thickness MarginColorCardStack
        {
            get => marginColorCardStack;
            set => SetProperty(ref marginColorCardStack, value);
        }
        private double sizeEntry;
        public double SizeEntry
        {
            get => sizeEntry;
            set => SetProperty(ref sizeEntry, value);
        }
          

        public Switch switchPhone { get; set; }
        public Switch switchEmail { get; set; }


        public ICommand FecharCommand { get; }
        public ICommand ShowCardCostumizerCommand { get; }
        private ICommand showMainCardAcceptSystem;
        /// <summary>
        /// The two commands share one method: this one passes true and the next one passes false as
        /// the acceptCard flag that is sent to the server.
        /// </summary>
        public ICommand ShowMainCardAcceptSystem => showMainCardAcceptSystem ??= new Command(async () => await ExecuteShowCardAccept(true), () => IsEnabled);
        private ICommand showMainCardNotAcceptSystem;
        public ICommand ShowMainCardNotAcceptSystem => showMainCardNotAcceptSystem ??= new Command(async () => await ExecuteShowCardAccept(false), () => IsEnabled);
        private ICommand executeCardPageCommand;
        public ICommand ExecuteCardPageCommand => executeCardPageCommand ??= new Command(async () => await ExecuteCardPage(), () => IsEnabled);

        /// <summary>
        /// Pushes the customizer without the user data and without setting IsBackPage, unlike
        /// ShowCardCostumizer.
        /// </summary>
        private async Task ExecuteCardPage()
        {
            await this.PushAsync<CustomizedCardViewModel>();
        }

        /// <summary>
        /// Saves the settings in a fixed order: connection check, badge-name checks, flag upload,
        /// contact-data upload, and a page pop if either upload succeeds. LoadingValues is cleared
        /// on every exit path, and the finally block covers the paths inside the try.
        /// </summary>
        public async Task ExecuteShowCardAccept(bool acceptCard)
        {
            LoadingValues = true;
            // Runs outside the try, so it clears LoadingValues itself before showing the alert.
            if (!await ConnectionsService.VerifyConnect())
            {
                LoadingValues = false;
                await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "OK");
                return; 
            }            
            try
            {
                // Rejects any badge name containing "@" or any digit; for example "Ana2" fails the
                // second check. A null NomeCracha throws here and ends in the catch with the
                // generic error.
                if (NomeCracha.Contains("@"))
                {
                    await DisplayAlertApp("Aviso", "Não é permitido colocar @ no apelido.", "OK");
                    LoadingValues = false;
                    return;
                }
                if(Regex.IsMatch(NomeCracha, @"[\d]"))
                {
                    await DisplayAlertApp("Aviso", "Não é permitido colocar números no apelido.", "OK");
                    LoadingValues = false;
                    return;
                }
                // IsConnected is set only by LoadAsync. If it is false, the method skips every
                // upload and returns quietly.
                if (IsConnected)
                {
                    var result = await HubService.InsertAcceptsContactUserAsync(new AcceptContactUser
                    {
                        emailaccept = Exchangeemailcardaccept,
                        phoneaccept = Exchangetelefonecardaccept,
                        exchangecardaccept = acceptCard
                    });
                    // Fields that match the backup are blanked before posting. For example, if
                    // Telefone equals the backup's celularusuario, the server gets an empty phone.
                    // This also clears the bound property shown on screen.
                    var d = serviceBackup.ReadLastBackup<DadosPessoais>();
                    if(Telefone == d.celularusuario)
                    {
                        Telefone = string.Empty;
                    }
                    if (NomeCracha == d.nomecracha)
                    {
                        NomeCracha = string.Empty;
                    }
                    var d1 = await HubService.PostMeusDadosAsync("", d.codigopessoa, null, Telefone, NomeCracha);
                    // The page is popped if either the flag save returned text containing
                    // "SUCESSO" or the contact post succeeded. A failed flag save with a
                    // successful contact post still closes the page.
                    if (result.Contains("SUCESSO") | d1)
                    {
                        if (d1)
                        {
                            // Userdate changes only when the contact post succeeded. A phone
                            // blanked above because it was unchanged is not written back, so the
                            // stored number stays.
                            Userdate.emailusuario = Email;
                            if (!string.IsNullOrEmpty(Telefone))
                                Userdate.telefoneusuario = Telefone;
                        }
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await DisplayAlertApp("Aviso", "Não foi possivel realizar o registro, tente novamente.", "OK");
                        return;
                    }
                    // Runs after the pop. The labels follow the current Exchangecardacceptexchange
                    // value, not the acceptCard argument.
                    if (Exchangecardacceptexchange)
                    {
                        ButtonCardAccept = "SALVAR ALTERAÇÕES";
                        TextCardAccept = "Desabilitar troca de cartões";

                    }
                    else
                    {
                        ButtonCardAccept = "HABILITAR TROCA DE CARTÕES";
                        TextCardAccept = "Manter desabilitada a troca de cartões";
                    }
                }
            }
            catch
            {
                await DisplayAlertApp("Aviso", "Erro ao tentar atualizar os dados. Tente novamente.","OK");

            }
            finally
            {
                LoadingValues = false;
            }

        } 
        /// <summary>
        /// If colorcardusuarioR, with "#" removed, is shorter than six characters, the card colour
        /// falls back to the fixed pair. IsClosing starts true so Fechar can pop the page once.
        /// </summary>
        public ConfigVisitCardViewModel(DadosPessoais userdate)
        {           
            this.Userdate = userdate;
            if (Userdate.colorcardusuarioR.Replace("#", "").Length < 6)
            {
                Userdate.cartaocor ="#FF0000,#000000"; 
            }
            SizeEntry = App.ScreenWidth;
            IsBackPage = false;
            IsClosing = true;
            TranslateString.Text = "Estas são as informações de contato que você pode compartilhar ao trocar cartão com outro participante. Ative e desative para que as respectivas funções estejam habilitadas após a troca.";
            // Reads the translated text right after setting the source text on TranslateString.
            TextoConfigCard = TranslateString.traducao;
            FecharCommand = new Command(async () => await Fechar(), () => IsEnabled);
            ShowCardCostumizerCommand = new Command(async () => await ShowCardCostumizer(), () => IsEnabled);

        }

        /// <summary>
        /// Fills the screen. After a return from a child page (IsBackPage true), only the contact
        /// fields, margins and labels are refreshed, and the exchange flags keep their current
        /// values.
        /// </summary>
        public override async Task LoadAsync()
        {
            LoadingValues = true;
            // On reloads, this takes the latest backup copy of the personal data rather than the
            // instance passed to the constructor.
            if (acceptUser is not null)
            {
                Userdate = serviceBackup.ReadLastBackup<DadosPessoais>();
            }
            // Set to true before the check below. It goes back to false only when the connection
            // check fails.
            IsConnected = true;
            if (!IsBackPage)
            {
                if (!await ConnectionsService.VerifyConnect())
                {
                    IsConnected = false;
                    await DisplayAlertApp("Aviso", "Você não possui conexão ativa com a internet, tente novamente mais tarde.", "OK");
                    // The page is left at once without connectivity, so nothing below runs.
                    await Navigation.PopAsync();
                    return;
                }

                

                // Source order: server first, then the last backup, then all three flags set to
                // true when neither gives a value.
                acceptUser = await HubService.GetAcceptContactUserAsync();
                if (acceptUser is null)
                {
                    acceptUser = serviceBackup.ReadLastBackup<AcceptContactUser>();
                }

                if (acceptUser != null)
                {
                    Exchangecardacceptexchange = acceptUser.exchangecardaccept;
                    Exchangeemailcardaccept = acceptUser.emailaccept;
                    Exchangetelefonecardaccept = acceptUser.phoneaccept;
                }
                else
                {
                    Exchangecardacceptexchange = true;
                    Exchangeemailcardaccept = true;
                    Exchangetelefonecardaccept = true;
                }
            }
            // Contact fields are copied only when a card colour exists. Otherwise they keep their
            // previous values, which are null on a first load.
            if (Userdate != null && !string.IsNullOrEmpty(Userdate.cartaocor))
            {
                Telefone = Userdate.celularusuario;
                NomeCracha = Userdate.nomecracha;
                Email = Userdate.emailusuario;                
            }

            // Platform-specific spacing: iOS uses smaller top and right margins than other
            // platforms.
            if (Device.RuntimePlatform == "iOS")
            {
                MarginGradient1 = new Thickness(0, 5, 0, 0);
                MarginColorCardStack = new Thickness(0, 0, 5, 0);
            }
            else
            {
                MarginGradient1 = new Thickness(0, 0, 15, 0);
                MarginColorCardStack = new Thickness(0, 10, 0, 15);
            }

            // Enabled exchange shows the save and disable texts. Disabled exchange shows the
            // enable and keep-disabled texts.
            if (Exchangecardacceptexchange)
            {
                ButtonCardAccept = "SALVAR ALTERAÇÕES";
                TextCardAccept = "Desabilitar troca de cartões";

            }
            else
            {
                ButtonCardAccept = "HABILITAR TROCA DE CARTÕES";
                TextCardAccept = "Manter desabilitada a troca de cartões";
            }
            LoadingValues = false;
        }
     

        /// <summary>
        /// Marks a child navigation so the next LoadAsync keeps the current flags, then shows the
        /// image-selection popup on the master page's detail navigation.
        /// </summary>
        public async Task ExecuteCameraTakePicture()
        {
            IsBackPage = true;
            var popup = new CustomizedImageUserSelectionPage(Userdate);
            await GetMaster().Detail.Navigation?.PushPopupAsync(popup, animate: true);
        }

        private ICommand executeCameraTakePictureCommand;
        public ICommand ExecuteCameraTakePictureCommand => executeCameraTakePictureCommand ??= new Command(async () => await ExecuteCameraTakePicture(), () => IsEnabled);
        private DadosPessoais userdate;
        public DadosPessoais Userdate
        {
            get => userdate;
            set => SetProperty(ref userdate, value);
        }
        /// <summary>
        /// IsClosing is set to false before popping, so repeated taps pop only once. Nothing in
        /// this class sets it back to true.
        /// </summary>
        private async Task Fechar()
        {
            if (IsClosing && Navigation is not null)
            {
                IsClosing = false;
                await Navigation.PopAsync();
            }            
        }

        /// <summary>
        /// Marks a child navigation and passes the current Userdate to the customizer, so edits
        /// made there apply to the same object.
        /// </summary>
        private async Task ShowCardCostumizer()
        {
            IsBackPage = true;
            await this.PushAsync<CustomizedCardViewModel>(Userdate);
        }
    }
}
