using System;
using System.IO;
using System.Text.Json.Nodes;
using _TALLEMEX.View;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TALLEMEX.Tests
{
    /// <summary>The session's end and the current event, each run from MainActivity against the server stand-in.</summary>
    public class SessionTests
    {
        // Bruno has his card-exchange choice on record: after the terms he lands on the home page.
        static Phone SignIn(Phone phone) => SignInTests.SignIn(phone, "bruno.lima@tallemex.test", "bruno123");

        static Phone AcceptTerms(Phone phone) => SignInTests.AcceptTerms(phone);

        static Phone Home() { var phone = Phone.Start(); AcceptTerms(SignIn(phone)).WaitFor(() => phone.Page is DetailPage); return phone; }

        static string Backup(Phone phone, string model) => Path.Combine(phone.DataDir, "backup", "data.backupLast" + model + ".CIO");

        // A login saved more than 15 days ago is refused at the next start: the alert, the push registration removed, the login page.
        [Fact]
        public void ALoginOlderThan15DaysMustBeRedone()
        {
            using var phone = Home();
            Assert.Contains("502", phone.Store.PushTokens.Values);
            var login = JObject.Parse(File.ReadAllText(Backup(phone, "Login")));
            login["datalogin"] = DateTime.Now.AddDays(-16);
            File.WriteAllText(Backup(phone, "Login"), login.ToString());

            phone.Restart();
            phone.WaitFor("O seu login expirou", 20).Tap("Ok").WaitFor("Esqueci minha senha", 20);
            Assert.DoesNotContain("502", phone.Store.PushTokens.Values);
        }

        // Every page checks the backed-up token; a page opened once it is gone leads to the login page.
        [Fact]
        public void APageOpenedWithoutTheTokenLeadsToLogin()
        {
            using var phone = Home();
            File.Delete(Backup(phone, "Login"));

            phone.Tap("AGENDA").WaitFor("Esqueci minha senha", 20);
        }

        // The first signed-in start stores the server's version; a newer one then prompts on resume and at start.
        // "Fechar" closes the app and keeps the old version (so it prompts again); "Ok" opens the store and closes the app.
        [Fact]
        public void ANewerServerVersionPromptsToUpdate()
        {
            using var phone = Home();
            phone.Restart();
            phone.WaitFor(() => File.ReadAllText(Backup(phone, "VersionAppModel")).Contains("\"versioncode\":1"));
            phone.Store.Seed["versionapp"]["versioncode"] = 2;

            phone.Resume();
            phone.WaitFor("Nova versão", 20).Tap("Fechar").WaitFor(() => Android.App.Application.Current == null);
            var opened = Plugin.LatestVersion.CrossLatestVersion.StoreOpened;
            phone.Restart();
            phone.WaitFor("Nova versão", 20).Tap("Ok").WaitFor(() => Android.App.Application.Current == null);

            Assert.Equal(opened + 1, Plugin.LatestVersion.CrossLatestVersion.StoreOpened);
            Assert.Contains("\"versioncode\":2", File.ReadAllText(Backup(phone, "VersionAppModel")));
        }

        // LOGOUT on the settings page, confirmed, removes the push registration and the user's data; the next start asks for a login.
        [Fact]
        public void LogoutFromTheSettingsPage()
        {
            using var phone = Home();
            phone.Tap("≡").Tap("Configurações").WaitFor(() => phone.Page is ConfiguracoesPage && phone.Shows("Bruno Lima"));
            phone.Tap("LOGOUT").WaitFor("Tem certeza").Tap("OK").WaitFor("Esqueci minha senha", 20);

            Assert.False(File.Exists(Backup(phone, "Login")));
            Assert.DoesNotContain("502", phone.Store.PushTokens.Values);
            phone.Restart();
            phone.WaitFor("Esqueci minha senha", 20);
        }

        // Bruno's events are listed by date; tapping the next one makes it current (its information page, as it has
        // not begun), and a "Semana do conhecimento" entry opens that programme's page.
        [Fact]
        public void ChangeTheCurrentEventAndOpenTheKnowledgeWeek()
        {
            using var phone = Home();
            phone.Store.Seed["semanaconhecimento"] = new JsonArray(new JsonObject { ["assunto"] = "Semana do conhecimento: Dados",
                ["data_inicio"] = Server.Store.Iso(DateTime.Now), ["data_fim"] = Server.Store.Iso(DateTime.Now.AddDays(4)), ["logo_mobile"] = "x.png" });

            phone.Tap("≡").Tap("Trocar Eventos").WaitFor(() => phone.Page is TrocarEventosPage && phone.Shows("Próximos eventos") && phone.Shows("Eventos anteriores"), 20);
            phone.Tap("Insight Transformação Digital").WaitFor(() => phone.Page is InformacoesPage && phone.Shows("Dois dias de imersão"), 20);
            phone.Tap("≡").Tap("Trocar Eventos").WaitFor(() => phone.Page is TrocarEventosPage && phone.Shows("DADOS"), 20);
            phone.Tap("DADOS").WaitFor(() => phone.Page is TransparenciaPage && phone.Shows("semanaconhecimento/paramlog/502"));
        }
    }
}
