/*
 * Collects the phone number for SMS login, checks it against a language-specific mask, and asks
 * the server to send a code. The constructor picks the placeholder mask from the current language
 * and derives the entry's maximum length from it. ExecuteSendSMS then compares the typed digits
 * with that mask, asks the user to confirm and calls HubApiService.PostUserSMS. When the server
 * returns a positive code and user id, it opens LoginSMSViewModel with the code and number.
 * LoadAsync returns to the root page when there is no connection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class LoginTelViewModel : BaseViewModel
    {

        string placeHolderPhone;
        public string PlaceHolderPhone
        {
            get => placeHolderPhone;
            set => SetProperty(ref placeHolderPhone, value);
        }

        /// <summary>
        /// Holds the placeholder's character count as a string.
        /// </summary>
        string maxLenght;
        public string MaxLenght
        {
            get => maxLenght;
            set => SetProperty(ref maxLenght, value);
        }


        string textoTelefone;
        public string TextoTelefone
        {
            get => textoTelefone;
            set => SetProperty(ref textoTelefone, value);
        }
        string phoneNumber;
        public string PhoneNumber
        {
            get => phoneNumber;
            set => SetProperty(ref phoneNumber, value);
        }

        public ICommand CommandSendSMS { get; }
        public ICommand CommandVoltar { get; }
                
        public LoginTelViewModel()
        {
            TextoTelefone = "Caso você tenha feito sua inscrição em um de nossos eventos informando seu número de celular, é possível autenticar seu login via SMS de confirmação.";
            
            CommandVoltar = new Command(async () => await ExecuteCommandVoltar(),
                () => IsEnabled);
            CommandSendSMS = new Command(async () => await ExecuteSendSMS(),
                () => IsEnabled);

            // The language of TranslateString.ci chooses the mask; any other language keeps the
            // "(00) 00000-0000" default set below.
            if (TranslateString.ci.TwoLetterISOLanguageName == "pt")
            {
                this.PlaceHolderPhone = "(00) 00000-0000";
            }
            if (TranslateString.ci.TwoLetterISOLanguageName == "es")
            {
                this.PlaceHolderPhone = "00 (00) 0000-0000";
            }
            if (TranslateString.ci.TwoLetterISOLanguageName == "en")
            {
                this.PlaceHolderPhone = "(00) 000-000-000";
            }
            if (this.PlaceHolderPhone == null)
            {
                this.PlaceHolderPhone = "(00) 00000-0000";
            }
            // The lengths are 15 for "(00) 00000-0000", 17 for "00 (00) 0000-0000" and 16 for
            // "(00) 000-000-000".
            this.MaxLenght = this.PlaceHolderPhone.Length.ToString();
        }
        
        public async Task ExecuteCommandVoltar()
        {
            await PushAsync<LoginViewModel>();
        }

        async Task ExecuteSendSMS()
        {
            // LoadingValues stays raised for every branch, alerts included, until the last line of
            // the method.
            LoadingValues = true;

            if (!string.IsNullOrEmpty(PhoneNumber))
            {
                // Only digit counts are compared, so formatting characters may differ: the default
                // mask needs 11 digits, the "es" mask 12 and the "en" mask 11.
                if (PhoneNumber.Count(char.IsDigit) == PlaceHolderPhone.Count(char.IsDigit))
                {
                    // Shows only the last two characters; e.g. "(11) 98765-4321" gives "(**)
                    // *****-**21".
                    var formatNumber = "(**) *****-**" + PhoneNumber.Substring(PhoneNumber.Length - 2, 2);

                    TranslateString.Text = "Após está confirmação o numero ";
                    var textoAviso = TranslateString.traducao;


                    if (await DisplayAlertApp(
                        TranslateString.TranslateText("Aviso"), 
                        textoAviso + "" + formatNumber + 
                        " "+TranslateString.TranslateText("Receberá um codigo via SMS.\nVerifique sua caixa de entrada e informe o código da mensagem."),
                        "OK",
                        TranslateString.TranslateText("Cancelar")))
                    {
                        this.HubService = new HubApiService();
                        // No request is made unless the user confirmed with OK.
                        var response = await this.HubService.PostUserSMS(PhoneNumber);

                        var dados = response.dados;

                        var codigoNumber = response.codigo.ToString();

                        // Both the returned code and the user id must be positive to continue; the
                        // code and the typed number go to LoginSMSViewModel's constructor, which
                        // checks the code the user enters.
                        if (Convert.ToInt32(codigoNumber) > 0 && dados.codigousuario > 0)
                        {
                            await PushAsync<LoginSMSViewModel>(codigoNumber, PhoneNumber);
                        }
                        else
                        {

                            // The same Text-then-traducao order as elsewhere builds the first part
                            // of the not-found message.
                            TranslateString.Text = "O numero ";
                            var texto = TranslateString.traducao;

                            var texto2 = " "+TranslateString.TranslateText("Não foi encontrado em nossos registros.\nVerifique com a equipe do evento o telefone registrado em nossos sistemas.");

                            await DisplayAlertApp("Aviso", texto + PhoneNumber + texto2, "OK");
                        }
                    }
                }
                else
                {
                    await DisplayAlertApp("Aviso", "O numero informado não é um numero válido, verifique o numero informado e tente novamente.", "OK");
                }
            }
            else
            {
                await DisplayAlertApp("Aviso", "Preencha o seu numero de contato registrado na inscrição do evento.", "OK");
            }

            LoadingValues = false;
        }

        public override async Task LoadAsync()
        {
            // Connectivity is checked when the view model loads; when offline it alerts and then
            // pops back to the root page.
            var connection = await ConnectionsService.VerifyConnect();

            if (!connection)
            {
                await DisplayAlertApp("Aviso", "Não é possivel realizar o login em modo off-line, verifique sua conexão com a internet e tente novamente.", "OK");
                await Navigation.PopToRootAsync();
            }
        }
    }

}
