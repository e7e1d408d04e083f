/*
 * Drives the SMS confirmation step of login: it holds one string per digit box, moves focus
 * between boxes as digits are typed, and checks the typed code against the one given to its
 * constructor. Each CodeN setter stores its value and, when the value is non-empty, calls
 * NextNumber with the box's zero-based position. NextNumber reaches into the page on top of the
 * navigation stack to focus the next Entry. ExecuteSendSMS compares the entry with CodeResult and,
 * on a match, broadcasts the last backed-up Login through MessagingCenter; ExecuteCommandReenviar
 * requests a new SMS and replaces CodeResult with the newly returned code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.View;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class LoginSMSViewModel : BaseViewModel
    {
        /// <summary>
        /// One digit per box; the index each setter passes to NextNumber (0 to 4) is that box's
        /// position among the children of the code layout.
        /// </summary>
        string code1,
        code2, 
        code3,
        code4,
        code5;

        public string Code1
        {
            get => code1;
            set
            { 
                SetProperty(ref code1, value);
                // An empty value, as when a box is cleared, does not call NextNumber, so focus
                // stays put.
                if (!string.IsNullOrEmpty(code1))
                {
                    NextNumber(0,code1);
                }
            }
        }
        public string Code2
        {
            get => code2;
            set
            {
                SetProperty(ref code2, value);
                if (!string.IsNullOrEmpty(code2))
                {
                    NextNumber(1, code2);
                }
            }
        }
        public string Code3
        {
            get => code3;
            set
            {
                SetProperty(ref code3, value);
                if (!string.IsNullOrEmpty(code3))
                {
                    NextNumber(2, code3);
                }
            }
        }
        public string Code4
        {
            get => code4;
            set
            {
                SetProperty(ref code4, value);
                if (!string.IsNullOrEmpty(code4))
                {
                    NextNumber(3, code4);
                }
            }
        }
        public string Code5
        {
            get => code5;
            set
            {
                SetProperty(ref code5, value);
                if (!string.IsNullOrEmpty(code5))
                {
                    NextNumber(4, code5);
                }
            }
        }
        string textoSMS;
        public string TextoSMS
        {
            get => textoSMS;
            set => SetProperty(ref textoSMS, value);
        }

        double sizeCube;
        public double SizeCube
        {
            get => sizeCube;
            set => SetProperty(ref sizeCube, value);
        }
        double sizeCubeWidth;
        public double SizeCubeWidth
        {
            get => sizeCubeWidth;
            set => SetProperty(ref sizeCubeWidth, value);
        }

        public ICommand CommandSendSMS { get; }
        public ICommand CommandReenviar { get; }
        public ICommand CommandVoltar { get; }

        /// <summary>
        /// CodeResult is the code the server sent, first from the constructor and later from a
        /// resend; PhoneNumber is the number it was sent to and is reused for resending.
        /// </summary>
        string CodeResult;
        string PhoneNumber;
        public LoginSMSViewModel(string code,string phoneNumber)
        {

            CodeResult = code;
            PhoneNumber = phoneNumber;

            // All three commands can run only while IsEnabled, inherited from BaseViewModel, is
            // true.
            CommandSendSMS = new Command(async () => await ExecuteSendSMS(),
                () => IsEnabled);
            CommandReenviar = new Command(async () => await ExecuteCommandReenviar(),
                () => IsEnabled);
            CommandVoltar = new Command(async () => await ExecuteCommandVoltar(),
                () => IsEnabled);

            // TranslateString works by setting Text and then reading traducao, so the two
            // statements must stay in this order.
            TranslateString.Text = "Digite o código de confirmação recebido via SMS para confirmar seu login.";
            TextoSMS = TranslateString.traducao;
        }

        async Task ExecuteSendSMS()
        {

            // Only the first four boxes form the entry; e.g. boxes holding 1, 2, 3 and 4 give
            // "1234".
            var codeEntry = Code1 + Code2 + Code3 + Code4;

            if(!string.IsNullOrEmpty(Code1) && !string.IsNullOrEmpty(Code2) && !string.IsNullOrEmpty(Code3) && !string.IsNullOrEmpty(Code4))
            {

                // Both sides are compared as integers, so leading zeros do not count: an entry of
                // "0042" matches a CodeResult of "42".
                if (Convert.ToInt32(CodeResult) == Convert.ToInt32(codeEntry))
                {
                    // LoadingValues is raised only around the backup read and the broadcast.
                    LoadingValues = true;

                    var UserLogin = serviceBackup.ReadLastBackup<Login>();

                    // This view model only publishes the Login read from the last backup; what
                    // happens next is left to whichever subscriber listens for "userLoginSMS".
                    MessagingCenter.Send<LoginSMSViewModel, Login>(this, "userLoginSMS", UserLogin);

                    LoadingValues = false;
                }
                else
                {
                    await DisplayAlertApp("Aviso", "O código informado "+ codeEntry + " não é um codigo válido.\nVerifique o codigo recebido por SMS e tente novamente.", "OK");
                }
            }
            else
            {
                // Reached when any of the first four boxes is empty; the partial entry is echoed
                // in the message.
                await DisplayAlertApp("Aviso", "O código informado " + codeEntry + " não é um codigo válido.\nVerifique o codigo recebido por SMS e tente novamente.", "OK");
            }
        }
        public async Task ExecuteCommandReenviar()
        { 
            if (!string.IsNullOrEmpty(PhoneNumber))
            {
                // Only a 15-character number such as "(11) 98765-4321" is accepted; its characters
                // at positions 13 and 14 are kept and the rest are masked, giving "(**) *****-**
                // 21".
                if (PhoneNumber.Length == 15)
                {
                    var formatNumber = "(**) *****-** " + PhoneNumber.Substring(13, 2);

                    TranslateString.Text = "Uma mensagem SMS será reenviada ao numero ";
                    var textoAviso = TranslateString.traducao;


                    TranslateString.Text = "\nVerifique sua caixa de entrada e informe o código.";
                    var textoInformativo = TranslateString.traducao;

                    // Nothing is sent unless the user confirms with OK.
                    if (await DisplayAlertApp("Aviso", textoAviso + "" + formatNumber + "." + textoInformativo, "OK", "Cancelar"))
                    {
                        this.HubService = new HubApiService();

                        var response = await this.HubService.PostUserSMS(PhoneNumber);

                        // The new code replaces CodeResult, so from here on ExecuteSendSMS accepts
                        // only the code from the latest SMS.
                        CodeResult = response.codigo.ToString();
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
        }
        public async Task ExecuteCommandVoltar()
        {
            // Returns by calling PushAsync for LoginViewModel rather than popping the navigation
            // stack.
            await PushAsync<LoginViewModel>();
        }

        /// <summary>
        /// numberNext is the zero-based position of the box that changed and code is its new value;
        /// a non-empty value moves focus forward, an empty one moves it back one box.
        /// </summary>
        public void NextNumber(int numberNext,string code)
        {
            if (!string.IsNullOrEmpty(code))
            {

                // Acts only when the page on top of the navigation stack is a LoginSMSPage;
                // otherwise the cast yields null and nothing happens.
                var codePage = Navigation.NavigationStack.Last() as LoginSMSPage;

                if (codePage != null)
                {
                    // The digit boxes are taken to be the children, in box order, of the
                    // StackLayout two levels above CodeEntrySMS1.
                    var loginLayout = codePage.CodeEntrySMS1.Parent.Parent as StackLayout;

                    var collectionLayout = loginLayout.Children;

                    // For distinct children this equals numberNext.
                    int currentIndex = collectionLayout
                        .IndexOf(collectionLayout[numberNext]);

                    // Steps forward, wrapping to 0 past the last child; e.g. with five children,
                    // typing in box 0 gives 1 and typing in box 4 gives 0.
                    int newIndex = ((currentIndex + 1) >= collectionLayout.Count)
                        ? 0 : (currentIndex + 1);

                    Xamarin.Forms.View newView = collectionLayout.ElementAt(newIndex);

                    // Only targets 1 to 3 change focus, each looked up by name inside the chosen
                    // child; FindByName gives null on a miss and ?. then skips Focus, while
                    // targets 0 and 4 leave focus where it is.
                    if (newIndex == 1)
                    {
                        Entry newFocus = newView.FindByName<Entry>("CodeEntry2");
                        newFocus?.Focus();
                    }
                    if (newIndex == 2)
                    {
                        Entry newFocus = newView.FindByName<Entry>("CodeEntry3");
                        newFocus?.Focus();
                    }
                    if (newIndex == 3)
                    {
                        Entry newFocus = newView.FindByName<Entry>("CodeEntry4");
                        newFocus?.Focus();
                    }

                }
            }
            else
            {
                // Box 0 has no box before it, so clearing it moves no focus.
                if (numberNext > 0)
                {
                    var codePage = Navigation.NavigationStack.Last() as LoginSMSPage;

                    if (codePage != null)
                    {
                        var loginLayout = codePage.CodeEntrySMS1.Parent.Parent as StackLayout;

                        var collectionLayout = loginLayout.Children;

                        int currentIndex = collectionLayout
                            .IndexOf(collectionLayout[numberNext]);

                        // Steps back one child; e.g. clearing box 3 targets child 2, and since
                        // currentIndex is at least 1 here the result is never negative.
                        int newIndex = ((currentIndex - 1) >= collectionLayout.Count)
                            ? 0 : (currentIndex - 1);

                        Xamarin.Forms.View newView = collectionLayout.ElementAt(newIndex);

                        // Target 1 looks up "CodeEntry1", 2 looks up "CodeEntry2" and 3 looks up
                        // "CodeEntry3"; target 0, reached from box 1, changes no focus.
                        if (newIndex == 1)
                        {
                            Entry newFocus = newView.FindByName<Entry>("CodeEntry1");
                            newFocus?.Focus();
                        }
                        if (newIndex == 2)
                        {
                            Entry newFocus = newView.FindByName<Entry>("CodeEntry2");
                            newFocus?.Focus();
                        }
                        if (newIndex == 3)
                        {
                            Entry newFocus = newView.FindByName<Entry>("CodeEntry3");
                            newFocus?.Focus();
                        }

                    }
                }
            }
        }

    }
}
