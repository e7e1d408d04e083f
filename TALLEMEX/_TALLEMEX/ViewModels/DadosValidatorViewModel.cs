/*
 * Runs a short login check in which the user types a three-part code into three entries, and the
 * code is compared with the last three digits of the user's registered phone or with the user's
 * CPF. The one-argument constructor shows the CPF prompt, while the two-argument constructor also
 * stores the event and shows the phone prompt. Each non-empty Code setter calls NextNumber, which
 * moves focus to the next entry on the DadosValidatorPage. CommandSendValidator joins the three
 * codes in ExecuteSendValidator. On a match it sends the "userLogin" message through
 * MessagingCenter; on a mismatch it restores the wait and loading flags and shows an alert.
 */
using System;
using System.Linq;
using _TALLEMEX.Models;
using _TALLEMEX.View;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;

namespace _TALLEMEX.ViewModels
{
    public class DadosValidatorViewModel : BaseViewModel
    {
        #region Campos
        /// <summary>
        /// Backing fields for the three entries; each holds one segment of the typed code, and the
        /// segments are joined in order 1, 2, 3.
        /// </summary>
        string code1;
        string code2;
        string code3;
        string textoValidator;
        double sizeCube;
        double sizeCubeWidth;
        Login userLogin;
        bool validatorWait;
        /// <summary>
        /// Expected value for the current attempt: either the last three phone digits or the whole
        /// CPF string, overwritten on each submission.
        /// </summary>
        string CodeResult;
        #endregion
        /// <summary>
        /// Setting a non-empty value advances focus to the entry after this one (index 0 goes to
        /// 1). Clearing the value triggers no focus change, because the setter only calls
        /// NextNumber when the value is non-empty.
        /// </summary>
        public string Code1
        {
            get { return code1; }
            set
            {
                SetProperty(ref code1, value, nameof(Code1));
                if (!string.IsNullOrEmpty(code1))
                {
                    NextNumber(0, code1);
                }

            }
        }
        public string Code2
        {
            get { return code2; }
            set
            {
                SetProperty(ref code2, value, nameof(Code2));
                if (!string.IsNullOrEmpty(code2))
                {
                    NextNumber(1, code2);
                }
            }
        }
        public string Code3
        {
            get { return code3; }
            set
            {
                SetProperty(ref code3, value, nameof(Code3));
                if (!string.IsNullOrEmpty(code3))
                {
                    NextNumber(2, code3);
                }
            }
        }

        public string TextoValidator
        {
            get { return textoValidator; }
            set
            {
                SetProperty(ref textoValidator, value, nameof(TextoValidator));
            }
        }
        public Login UserLogin
        {
            get { return userLogin; }
            set
            {
                SetProperty(ref userLogin, value, nameof(UserLogin));
            }
        }
        public double SizeCube
        {
            get { return sizeCube; }
            set
            {
                SetProperty(ref sizeCube, value, nameof(SizeCube));
            }
        }
        public double SizeCubeWidth
        {
            get { return sizeCubeWidth; }
            set
            {
                SetProperty(ref sizeCubeWidth, value, nameof(SizeCubeWidth));
            }
        }

        /// <summary>
        /// True while the form waits for input. ExecuteSendValidator clears it on submit, and every
        /// failure path sets it back to true.
        /// </summary>
        public bool ValidatorWait
        {
            get { return validatorWait; }
            set
            {
                SetProperty(ref validatorWait, value, nameof(ValidatorWait));
            }
        }
        #region Comandos
        public ICommand CommandVoltar { get; }
        public ICommand CommandSendValidator { get; }
        #endregion
        public DadosValidatorViewModel(Login user)
        {
            // Each code box is a quarter of the screen width minus ten percent of it. For example,
            // ScreenWidth 400 gives SizeCube 400/4 - 40 = 60 and SizeCubeWidth 100.
            SizeCube = (App.ScreenWidth / 4) - (App.ScreenWidth * 0.1);
            SizeCubeWidth = (App.ScreenWidth / 4);
            // Both commands can only execute while the base IsEnabled is true.
            CommandVoltar = new Command(async () => await ExecuteCommandVoltar(), () => IsEnabled);
            CommandSendValidator = new Command(async () => await ExecuteSendValidator(), () => IsEnabled);
            string textSMS = string.Empty;
            textSMS = "Digite os três primeiros números de seu CPF para autenticar seu login.";
            TranslateString.Text = textSMS;
            TextoValidator = TranslateString.traducao;
            UserLogin = user;
            ValidatorWait = true;

        }

        public DadosValidatorViewModel(Login user, Eventos eventoAtual)
        {
            // Only this constructor assigns EventoAtual. ExecuteSendValidator uses it to choose
            // the phone-digit check.
            EventoAtual = eventoAtual;
            SizeCube = (App.ScreenWidth / 4) - (App.ScreenWidth * 0.1);
            SizeCubeWidth = (App.ScreenWidth / 4);
            CommandVoltar = new Command(async () => await ExecuteCommandVoltar(), () => IsEnabled);
            CommandSendValidator = new Command(async () => await ExecuteSendValidator(), () => IsEnabled);
            string textSMS = string.Empty;
            textSMS = "Digite os três últimos números de telefone para autenticar seu login.";
            TranslateString.Text = textSMS;
            TextoValidator = TranslateString.traducao;
            UserLogin = user;
            ValidatorWait = true;

        }
        public void NextNumber(int numberNext, string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                // Only acts when the top page is DadosValidatorPage. Its grandparent StackLayout's
                // children are treated as the three entry containers, in order.
                if (Navigation.NavigationStack.Last() is DadosValidatorPage dadosValidatorPage)
                {
                    IList<Xamarin.Forms.View> stackListLayout = ((StackLayout)dadosValidatorPage.CodeEntrySMS1.Parent.Parent).Children;

                    int indexStackListLayoutPrime = stackListLayout.IndexOf(stackListLayout[numberNext]);
                    // Wraps past the last child to 0. For example, with 3 children, numberNext 0
                    // gives 1 and focuses CodeEntry2, numberNext 1 gives 2 and focuses CodeEntry3,
                    // and numberNext 2 gives 3, which wraps to 0 so nothing is focused.
                    int indexStackListLayout = ((indexStackListLayoutPrime + 1) >= stackListLayout.Count) ? 0 : (indexStackListLayoutPrime + 1);

                    Xamarin.Forms.View viewStackListLayout = stackListLayout.ElementAt(indexStackListLayout);

                    if (indexStackListLayout == 1)
                    {
                        viewStackListLayout.FindByName<Entry>("CodeEntry2")?.Focus();
                    }
                    if (indexStackListLayout == 2)
                    {
                        viewStackListLayout.FindByName<Entry>("CodeEntry3")?.Focus();
                        return;

                    }
                }
            }
            else
            {
                // Empty-code branch: steps focus back one child on a LoginSMSPage. numberNext 0 is
                // excluded so the index cannot go below zero.
                if (numberNext > 0)
                {
                    if (Navigation.NavigationStack.Last() is LoginSMSPage loginSMSPage)
                    {
                        IList<Xamarin.Forms.View> stackListLayout = ((StackLayout)loginSMSPage.CodeEntrySMS1.Parent.Parent).Children;

                        int indexStackListLayoutPrime = stackListLayout.IndexOf(stackListLayout[numberNext]);
                        // For example, numberNext 2 gives index 1 and focuses CodeEntry1, while
                        // numberNext 1 gives index 0 and focuses nothing.
                        int indexStackListLayout = ((indexStackListLayoutPrime - 1) >= stackListLayout.Count) ? 0 : (indexStackListLayoutPrime - 1);

                        Xamarin.Forms.View viewStackListLayout = stackListLayout.ElementAt(indexStackListLayout);

                        if (indexStackListLayout == 1)
                        {
                            viewStackListLayout.FindByName<Entry>("CodeEntry1")?.Focus();
                        }
                        if (indexStackListLayout == 2)
                        {
                            viewStackListLayout.FindByName<Entry>("CodeEntry2")?.Focus();

                        }
                    }
                }
            }


        }
        #region Metodos Usados
        public async Task ExecuteCommandVoltar() => await PushAsync<LoginViewModel>();
        async Task ExecuteSendValidator()
        {
            
            // Locks the form and shows loading until a result is known. Every non-match path
            // resets both flags, while the match path leaves them as set.
            this.ValidatorWait = false;
            this.LoadingValues = true;
            // String concatenation treats a null code as empty, so missing segments shorten
            // CodeInfo rather than failing here.
            string CodeInfo = Code1 + Code2 + Code3;
            // Phone-digit check, used only when an event is present and its pais differs from
            // "155"; otherwise the CPF branch below is tried.
            if (UserLogin != null && EventoAtual != null && EventoAtual.pais != "155")
            {
                DadosPessoais dadosPessoais = new DadosPessoais();
                // The server is queried only when a connection exists. Otherwise the blank
                // DadosPessoais goes through the codigousuario test below.
                if(await ConnectionsService.VerifyConnect())
                    dadosPessoais = await HubService.GetDadosPessoaisAsync();
                // A null result or a non-positive codigousuario falls back to the last saved
                // backup copy.
                if (dadosPessoais == null || dadosPessoais.codigousuario <= 0)
                {
                    dadosPessoais = serviceBackup.ReadLastBackup<DadosPessoais>();
                }
                var eventos = new List<Eventos>();
                eventos.Add(EventoAtual);
                // The current event is saved as a one-item list before the comparison, so it is
                // stored whatever the outcome.
                serviceBackup.WriteLastBackup(eventos, string.Empty);

                if (dadosPessoais != null && !string.IsNullOrEmpty(dadosPessoais.celularusuario))
                {
                    // Takes the last three characters of the phone, e.g. "11987654321" gives
                    // "321".
                    CodeResult = dadosPessoais.celularusuario.Substring((dadosPessoais.celularusuario.Length - 3), 3);

                    if (!string.IsNullOrEmpty(CodeResult) && !string.IsNullOrEmpty(Code1) && !string.IsNullOrEmpty(Code2) && !string.IsNullOrEmpty(Code3))
                    {
                        // The comparison is numeric, so leading zeros do not matter. For example,
                        // entries "0", "0", "7" give CodeInfo "007" and 7, which matches a phone
                        // ending in "007".
                        if (Convert.ToInt32(CodeResult) == Convert.ToInt32(CodeInfo))
                        {
                            MessagingCenter.Send(this, "userLogin", UserLogin);
                        }
                        else
                        {
                            LoadingValues = false;
                            ValidatorWait = true;
                            await DisplayAlertApp("Aviso", $"O código informado {CodeInfo} não é um codigo válido.\n" +
                                    "Verifique o codigo informado e tente novamente.", "OK");
                        }
                    }
                    else
                    {
                        LoadingValues = false;
                        ValidatorWait = true;
                        await DisplayAlertApp("Aviso", $"O código informado {CodeInfo} não é um codigo válido.\n" +
                                "Verifique o codigo informado e tente novamente.", "OK");
                    }
                }
                else
                {
                    LoadingValues = false;
                    ValidatorWait = true;
                    await DisplayAlertApp("Aviso", "Não foi possivel indentificar seus dados pessoais no evento, procure a secretaria do evento e verifique seus dados.", "OK");
                }
            }
            else if (UserLogin != null && !string.IsNullOrEmpty(UserLogin.cpf))
            {
                // The whole CPF string becomes CodeResult and is compared numerically with the
                // joined entries.
                CodeResult = UserLogin.cpf;
                if (!string.IsNullOrEmpty(Code1) && !string.IsNullOrEmpty(Code2) && !string.IsNullOrEmpty(Code3))
                {
                    if (Convert.ToInt32(CodeResult) == Convert.ToInt32(CodeInfo))
                    {
                        MessagingCenter.Send(this, "userLogin", UserLogin);
                    }
                    else
                    {
                        LoadingValues = false;
                        ValidatorWait = true;
                        await DisplayAlertApp("Aviso", $"O código informado {CodeInfo} não é um codigo válido.\n" +
                                "Verifique o codigo informado e tente novamente.", "OK");
                    }
                }
                else
                {
                    LoadingValues = false;
                    ValidatorWait = true;
                    await DisplayAlertApp("Aviso", $"O código informado {CodeInfo} não é um codigo válido.\n" +
                            "Verifique o codigo informado e tente novamente.", "OK");
                }
            }
            else
            {
                LoadingValues = false;
                ValidatorWait = true;
                await DisplayAlertApp("Aviso", "Não foi possivel encontrar o cpf deste usuario, entre em contato com a secretaria do evento e verifique o cadastro do seu CPF.", "OK");
                await PushAsync<LoginViewModel>();
            }
        }
        #endregion
    }
}
