using System.IO;
using System.Linq;
using Xunit;

namespace TALLEMEX.Tests
{
    /// <summary>Start, sign-in and session, each run from MainActivity against the server stand-in.</summary>
    public class SignInTests
    {
        internal static Phone SignIn(Phone phone, string email = "ana.souza@tallemex.test", string password = "ana123")
        {
            phone.WaitFor("LOGIN").Type("email@", email).Type("sua senha", password).Tap("LOGIN");
            return phone;
        }

        internal static Phone AcceptTerms(Phone phone) => phone.WaitFor("Aceitar", 20).Tap("Aceitar").WaitFor(() => !phone.Shows("Aceitar"));

        // No saved token shows the login page; after a sign-in a new start opens the main shell.
        [Fact]
        public void StartShowsLoginThenTheMainShellOnceSignedIn()
        {
            using var phone = Phone.Start();
            phone.WaitFor("Esqueci minha senha");

            AcceptTerms(SignIn(phone));
            phone.Restart();

            // Ana's first access: the shell opens on the card-exchange opt-in once its checks are done
            phone.WaitFor(() => phone.Page is _TALLEMEX.View.CustomVisitCardPage { BindingContext: _TALLEMEX.ViewModels.BaseViewModel { LoadingValues: false } } || phone.Shows("Aceitar"), 20);
            Assert.False(phone.Shows("Esqueci minha senha"));
        }

        // The e-mail sign-in, with the code's own alerts for a malformed e-mail and a wrong password.
        [Fact]
        public void EmailSignInAlertsOnBadInput()
        {
            using var phone = Phone.Start();

            SignIn(phone, "ana.souza", "ana123").WaitFor("não é valido").Tap("OK");
            SignIn(phone, "ana.souza@tallemex.test", "errada").WaitFor("Login ou senha incorretos").Tap("Ok");
            AcceptTerms(SignIn(phone));

            Assert.False(phone.Shows("Esqueci minha senha"));
        }

        // Password recovery; an address the server does not know gets the code's warning.
        [Fact]
        public void PasswordRecoveryForAKnownAddressOnly()
        {
            using var phone = Phone.Start();
            phone.WaitFor("Esqueci minha senha").Tap("Esqueci minha senha").WaitFor("RECUPERAR SENHA");

            phone.Type("email@", "ninguem@tallemex.test").Tap("RECUPERAR SENHA").WaitFor("Não foi encontrado este e-mail");
            phone.Type("email@", "ana.souza@tallemex.test").Tap("RECUPERAR SENHA").WaitFor("Uma nova senha");
            Assert.False(phone.Shows("RECUPERAR SENHA"));
        }

        // Refusing the terms of use signs the user out to the login page.
        [Fact]
        public void RefusingTheTermsLogsOut()
        {
            using var phone = Phone.Start();

            SignIn(phone).WaitFor("Recusar", 20).Tap("Recusar");

            phone.WaitFor("Esqueci minha senha", 20);
            Assert.False(File.Exists(Path.Combine(phone.DataDir, "backup", "data.backupLastLogin.CIO")));
        }
    
        static Phone Scan(Phone phone, string badge)
        {
            phone.WaitFor("Logar via Qr-Code").Tap("Logar via Qr-Code").WaitFor("CustomScanPage");
            Assert.Equal(1, ZXing.Net.Mobile.Forms.ZXingScannerView.Scan(badge));
            return phone;
        }

        static Phone TypeDigits(Phone phone, string code)
        {
            var boxes = phone.Items.Where(i => i.CanType).ToList();
            for (int i = 0; i < code.Length; i++) boxes[i].Type(code[i].ToString());
            return phone;
        }

        // A scanned badge asks the last three digits of the mobile on record; a wrong answer is refused, the right one signs in.
        [Fact]
        public void QrSignInChecksTheLastDigitsOfTheMobile()
        {
            using var phone = Phone.Start();

            Scan(phone, "90002").WaitFor("três últimos números de telefone");
            TypeDigits(phone, "000").Tap("ENVIAR").WaitFor("não é um codigo válido").Tap("OK");
            AcceptTerms(TypeDigits(phone, "678").Tap("ENVIAR"));

            Assert.Equal(502, phone.Store.SessionOf(Xamarin.Forms.Application.Current.Properties["Token"] as string)?.Usuario);
        }

        // A badge whose guest has no mobile on record gets the code's alert; back at the login the scanner reads the next badge.
        [Fact]
        public void QrSignInWithoutMobileAlertsAndScansAgain()
        {
            using var phone = Phone.Start();
            phone.Store.UserByConvidado(90002)["celularusuario"] = "";

            Scan(phone, "90002").WaitFor("não possui telefone celular").Tap("OK");
            AcceptTerms(Scan(phone.Back(), "90004"));

            Assert.Equal(90004, phone.Store.SessionOf(Xamarin.Forms.Application.Current.Properties["Token"] as string)?.Convidado);
        }

        // A QR sign-in tried off-line gets the code's notice and leaves the login page usable; the e-mail sign-in then works.
        [Fact]
        public void QrSignInOfflineLeavesTheLoginUsable()
        {
            using var phone = Phone.Start();
            phone.WaitFor("Logar via Qr-Code");

            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
            try { phone.Tap("Logar via Qr-Code").WaitFor("não possui conexão ativa").Tap("OK"); }
            finally { Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet; }
            AcceptTerms(SignIn(phone));

            Assert.False(phone.Shows("Esqueci minha senha"));
        }

        static Phone RequestSms(Phone phone) => phone.WaitFor("Logar com número de celular").Tap("Logar com número de celular").WaitFor("(00) 00000-0000")
            .Type("(00) 00000-0000", "11912345678").Tap("ENVIAR").WaitFor("Receberá um codigo via SMS").Tap("OK").WaitFor("código de confirmação recebido");

        static System.Text.Json.Nodes.JsonObject LastSms(Phone phone) { lock (phone.Store.Lock) return phone.Store.SmsSent["11912345678"]; }

        // The mobile number gets a 4-digit code through the SMS gateway; back returns to the login, resend sends a new code, the code signs in.
        [Fact]
        public void SmsSignInWithBackAndResend()
        {
            using var phone = Phone.Start();

            RequestSms(phone).Tap("Voltar ao login").WaitFor("Esqueci minha senha");
            var first = LastSms(RequestSms(phone));
            phone.Tap("Reenviar código").WaitFor("será reenviada").Tap("OK").WaitFor(() => LastSms(phone) != first);
            AcceptTerms(TypeDigits(phone, (string)LastSms(phone)["codigo"]).Tap("ENVIAR"));

            Assert.Equal(502, phone.Store.SessionOf(Xamarin.Forms.Application.Current.Properties["Token"] as string)?.Usuario);
        }

        // The SMS sign-in in Spanish: a full number in the Spanish format the page shows gets the SMS code step.
        [Fact]
        public void SmsSignInInSpanish()
        {
            using var phone = Phone.Start();
            lock (phone.Store.Lock) phone.Store.UserByConvidado(90002)["celularusuario"] = "349123456789";

            Language(phone.WaitFor("Esqueci minha senha"), "Espanhol (Spain)").WaitFor("Olvidé mi contraseña").Tap("Ingresar con número").WaitFor("00 (00) 0000-0000");
            phone.Type("00 (00) 0000-0000", "349123456789").Tap("ENVIAR").WaitFor("Recibirá un código por SMS").Tap("OK");

            phone.WaitFor("Ingrese el código de confirmación");
        }

        static Phone Language(Phone phone, string name) { phone.Items.First(i => i.Kind == "picker").Type(name); return phone; }

        // The language picked on the login page translates it and the screens after it; Portuguese comes back the same way.
        [Fact]
        public void LanguageChoiceTranslatesTheScreens()
        {
            using var phone = Phone.Start();
            phone.WaitFor("Esqueci minha senha");

            Language(phone, "English (USA)").WaitFor("Forgot my password");
            Language(phone, "Espanhol (Spain)").WaitFor("Olvidé mi contraseña").Tap("Ingresar con número").WaitFor("Volver al inicio de sesión");
            phone.Tap("Volver al inicio").WaitFor("Olvidé mi contraseña");
            Language(phone, "Português (Brasil)").WaitFor("Esqueci minha senha");
        }
    }
}
