using System.IO;
using System.Linq;
using Xunit;

namespace TALLEMEX.Tests
{
    /// <summary>Jobs 1-13 (issue 7): start, sign-in and session, each run from MainActivity against the server stand-in.</summary>
    public class Jobs07Tests
    {
        static Phone SignIn(Phone phone, string email = "ana.souza@tallemex.test", string password = "ana123")
        {
            phone.WaitFor("LOGIN").Type("email@", email).Type("sua senha", password).Tap("LOGIN");
            return phone;
        }

        static Phone AcceptTerms(Phone phone) => phone.WaitFor("Aceitar", 20).Tap("Aceitar").WaitFor(() => !phone.Shows("Aceitar"));

        // Job 1: no saved token shows the login page; after a sign-in a new start opens the main shell.
        [Fact]
        public void StartShowsLoginThenTheMainShellOnceSignedIn()
        {
            using var phone = Phone.Start();
            phone.WaitFor("Esqueci minha senha");

            AcceptTerms(SignIn(phone));
            phone.Restart();

            phone.WaitFor(() => Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() is _TALLEMEX.View.MainPage || phone.Shows("Aceitar"), 20);
            Assert.False(phone.Shows("Esqueci minha senha"));
        }

        // Job 3: the e-mail sign-in, with the code's own alerts for a malformed e-mail and a wrong password.
        [Fact]
        public void EmailSignInAlertsOnBadInput()
        {
            using var phone = Phone.Start();

            SignIn(phone, "ana.souza", "ana123").WaitFor("não é valido").Tap("OK");
            SignIn(phone, "ana.souza@tallemex.test", "errada").WaitFor("Login ou senha incorretos").Tap("Ok");
            AcceptTerms(SignIn(phone));

            Assert.False(phone.Shows("Esqueci minha senha"));
        }

        // Job 9: refusing the terms of use signs the user out to the login page.
        [Fact]
        public void RefusingTheTermsLogsOut()
        {
            using var phone = Phone.Start();

            SignIn(phone).WaitFor("Recusar", 20).Tap("Recusar");

            phone.WaitFor("Esqueci minha senha", 20);
            Assert.False(File.Exists(Path.Combine(phone.DataDir, "data.backupLastLogin.CIO")));
        }
    }
}
