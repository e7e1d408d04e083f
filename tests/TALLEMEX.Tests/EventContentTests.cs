using System;
using System.Linq;
using System.Text.Json.Nodes;
using _TALLEMEX.View;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using TALLEMEX.Server;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TALLEMEX.Tests
{
    // The side menu, the home tiles and the event content, each from the app's start against the server stand-in.
    public sealed class EventContentTests : IDisposable
    {
        readonly WebApplication server;
        readonly string host;
        readonly Store store;

        public EventContentTests()
        {
            // Port 0 lets the system choose a free port. The address actually bound is read back
            // from Urls.
            server = ServerApp.Start("http://127.0.0.1:0");
            host = server.Urls.First();
            store = server.Services.GetRequiredService<Store>();
            // The environment variable is process-wide, so each test's constructor sets it again
            // with that test's own server address, ending in a slash.
            Environment.SetEnvironmentVariable("TALLEMEX_WEB", host + "/");
            // Gives user 501 all three sharing consents before any sign-in.
            store.Consents[501] = new JsonObject { ["codigousuario"] = 501, ["emailaccept"] = true, ["phoneaccept"] = true, ["exchangecardaccept"] = true };
        }

        /// <summary>
        /// StopAsync runs on a pool task that is waited on, which keeps Dispose synchronous.
        /// </summary>
        public void Dispose() => System.Threading.Tasks.Task.Run(() => server.StopAsync()).Wait();

        /// <summary>
        /// Signs Ana in from the login page and accepts the terms.
        /// </summary>
        Phone SignIn()
        {
            var phone = Phone.Start(host);
            phone.WaitFor(() => phone.Page is LoginPage);
            // The fields are found by the texts "email@" and "senha".
            phone.Type("email@", "ana.souza@tallemex.test").Type("senha", "ana123");
            // Only tappable items are searched for LOGIN.
            phone.Items.First(i => i.CanTap && i.Text == "LOGIN").Tap();
            phone.WaitFor(() => phone.Shows("Aceitar"), 20).Tap("Aceitar");
            // Home is DetailPage while the event is active. InformacoesPage is accepted for tests
            // that set eventoAtivo to false.
            phone.WaitFor(() => (phone.Page is DetailPage || phone.Page is InformacoesPage) && !phone.Shows("Aceitar"), 20);
            return phone;
        }

        /// <summary>
        /// Opens the side menu, waits for the entry and taps it. Pump lets the navigation it starts
        /// run before the caller checks the page.
        /// </summary>
        static Phone Menu(Phone phone, string entry)
        {
            phone.Tap("≡").WaitFor(entry).Tap(entry);
            return phone.Pump();
        }

        /// <summary>
        /// Waits until the page is of the given type and shows the text, then returns the phone so
        /// calls can be chained.
        /// </summary>
        static Phone On<TPage>(Phone phone, string text) where TPage : Page
        {
            phone.WaitFor(() => phone.Page is TPage && phone.Shows(text));
            return phone;
        }

        /// <summary>
        /// Ana's user record in the store, looked up by invite code 90001. Changing it before
        /// SignIn changes what the app loads.
        /// </summary>
        JsonObject Ana => store.UserByConvidado(90001);

        [Fact]
        public void SideMenuOpensTheSections()
        {
            using var phone = SignIn();
            phone.Tap("≡");
            Assert.True(phone.Shows("Hospedagem & transfer") && phone.Shows("Certificado"));
            phone.Tap("Notícias");
            On<NoticiasPage>(phone, "Programação do segundo dia publicada");
        }

        [Fact]
        public void HomeTilesAndQuickRating()
        {
            using var phone = SignIn();
            On<DetailPage>(phone, "PARTICIPANTES");
            // Exactly one tappable tile carries the two-line "QR\nCODE" label.
            Assert.Single(phone.Items, i => i.CanTap && i.Text == "QR\nCODE");
            phone.Tap("HOSPEDAGEM");
            On<HospedagemPage>(phone, "Hotel Central");
            Menu(phone, "Principal");
            On<DetailPage>(phone, "Avalie o evento").Tap("Avalie o evento");
            phone.WaitFor(() => phone.Page is SatisfacaoPage);
        }

        // At an event named Relax the kept tiles still open their own pages.
        [Fact]
        public void HomeTilesAtARelaxEvent()
        {
            // An event name containing "Relax" is set before sign-in. The home page is then
            // expected to offer a tile whose text starts with "NOTÍCIAS DO".
            store.Event0["nomeevento"] = "Encontro Relax de Líderes de TI";
            using var phone = SignIn();
            On<DetailPage>(phone, "NOTÍCIAS DO").Tap("NOTÍCIAS DO");
            On<NoticiasPage>(phone, "Programação do segundo dia publicada");
        }

        [Fact]
        public void EventInformationBeforeTheEvent()
        {
            // With the event inactive, sign-in lands on InformacoesPage, which shows the event's
            // general texts.
            store.Event0["eventoAtivo"] = false;
            using var phone = SignIn();
            On<InformacoesPage>(phone, "Três dias de palestras");
            Assert.True(phone.Shows("Credenciamento a partir das 8h"));
        }

        [Fact]
        public void TechnicalActivitiesListDetailAndPdf()
        {
            using var phone = SignIn();
            Menu(phone, "Informações Gerais");
            On<AtividadesTecnicasPage>(phone, "Estratégia de TI").Tap("Estratégia de TI");
            On<AtividadesTecnicasDetailPage>(phone, "Slides da palestra principal.");
        }

        [Fact]
        public void GeneralInformationOfAnInsightEvent()
        {
            // With tipoevento set to 3084, Informações Gerais opens InformacoesGeraisPage instead
            // of the technical-activities list it opens in the other tests.
            store.Event0["tipoevento"] = 3084;
            using var phone = SignIn();
            Menu(phone, "Informações Gerais");
            On<InformacoesGeraisPage>(phone, "Marina Costa");
        }

        [Fact]
        public void AgendaByDay()
        {
            // an activity on the same day number of a later month (the next that has it) stays off today's list
            var day = Enumerable.Range(1, 12).Select(DateTime.Today.AddMonths).First(d => d.Day == DateTime.Today.Day);
            // The copied third seed activity is moved to that day, from 10:00 to 11:00. For
            // example, on 31 January, adding 1 month gives 28 or 29 February, whose day differs;
            // adding 2 months gives 31 March, the first match.
            var later = (JsonObject)store.Seed["agenda"][2].DeepClone();
            later["NomeAtividade"] = "Oficina de outro mês";
            later["DataInicio"] = Store.Iso(day.AddHours(10));
            later["DataTermino"] = Store.Iso(day.AddHours(11));
            store.Seed["agenda"].AsArray().Add(later);
            using var phone = SignIn();
            Menu(phone, "Agenda");
            // Encerramento must be absent, so the list holds only the selected day's activities.
            phone.WaitFor(() => phone.Page is AgendaPage && phone.Shows("Keynote: o CIO como estrategista") && !phone.Shows("Encerramento"));
            Assert.False(phone.Shows("Oficina de outro mês"));
        }

        // Off-line the agenda comes from the backup of the last load and says so.
        [Fact]
        public void AgendaOfflineFromTheBackup()
        {
            using var phone = SignIn();
            Menu(phone, "Agenda");
            On<AgendaPage>(phone, "Keynote: o CIO como estrategista");
            // Cuts the connection after one online load, so the agenda has been backed up.
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
            try
            {
                // Leaving for Principal and coming back makes the agenda load again, now offline.
                Menu(phone, "Principal");
                Menu(phone, "Agenda");
                On<AgendaPage>(phone, "(Off-line)");
                Assert.True(phone.Shows("Keynote: o CIO como estrategista"));
            }
            finally { Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet; }
        }

        [Fact]
        public void AgendaItemDetail()
        {
            using var phone = SignIn();
            Menu(phone, "Agenda");
            On<AgendaPage>(phone, "Keynote: o CIO como estrategista").Tap("Keynote: o CIO como estrategista");
            On<AgendaDetailPage>(phone, "Palestra principal");
            // right after the sign-in a sponsored session offers its sponsor (the sponsors' backup is written at the start)
            phone.Back();
            // The day picker's text lists its days inside brackets, separated by " / ". For "x [a
            // / b / c]", TrimEnd, Split('[') and Last give "c", the final day, which is typed to
            // select it.
            var days = On<AgendaPage>(phone, "Keynote").Items.First(i => i.Kind == "picker");
            days.Type(days.Text.TrimEnd(']').Split('[')[1].Split(" / ").Last());
            On<AgendaPage>(phone, "Nuvem híbrida na prática").Tap("Nuvem híbrida na prática");
            // That later session is sponsored, so its detail offers the sponsor's button.
            On<AgendaDetailPage>(phone, "CONHEÇA O PATROCINADOR");
        }

        [Fact]
        public void SwitchToTheCompanionAgenda()
        {
            using var phone = SignIn();
            Menu(phone, "Agenda");
            On<AgendaPage>(phone, "MINHA AGENDA");
            // the agenda reloads for the other list from its first day
            var days = phone.Items.First(i => i.Kind == "picker");
            // Selects the first day listed in the brackets before switching lists.
            days.Type(days.Text.Split('[')[1].Split(" / ")[0]);
            phone.Pump().Tap("MINHA AGENDA").Tap("ACOMPANHANTE");
            // The companion list shows its own activity and none of the main agenda's.
            phone.WaitFor(() => phone.Shows("Passeio cultural") && !phone.Shows("Keynote"));
        }

        [Fact]
        public void NewsListAndArticle()
        {
            using var phone = SignIn();
            Menu(phone, "Notícias");
            On<NoticiasPage>(phone, "Estacionamento conveniado").Tap("Estacionamento conveniado");
            On<NoticiasDetailPage>(phone, "Estacionamento conveniado");
            // The article body is HTML handed to the WebView through an HtmlWebViewSource.
            Assert.Contains("Apresente o crachá", ((HtmlWebViewSource)((WebView)phone.Items.First(i => i.Kind == "web").Target).Source).Html);
            // an article's picture takes the screen's width at its own proportions (1:1 here)
            phone.Back();
            On<NoticiasPage>(phone, "Programação do segundo dia publicada").Tap("Programação do segundo dia publicada");
            // FindByName reaches the named image inside the detail page.
            var picture = phone.WaitFor(() => phone.Page is NoticiasDetailPage).Page.FindByName<FFImageLoading.Forms.CachedImage>("imagemNoticia");
            // The picture is 1:1, so its height should settle at the screen's width.
            phone.WaitFor(() => picture.HeightRequest == _TALLEMEX.App.ScreenWidth);
        }

        [Fact]
        public void SuccessCases()
        {
            // The first seed article flagged as a case supplies the title to tap.
            var aCase = store.Seed["materias"].AsArray().First(m => (bool)m["case"]);
            using var phone = SignIn();
            Menu(phone, "Cases de Sucesso");
            On<CasesSucessoPage>(phone, (string)aCase["titulomateria"]).Tap((string)aCase["titulomateria"]);
            // A case opens either as a PDF or as an article.
            phone.WaitFor(() => phone.Page is PdfPage || phone.Page is NoticiasDetailPage);
        }

        [Fact]
        public void ActivitySignUpAndCancellation()
        {
            using var phone = SignIn();
            Menu(phone, "Inscrição de Atividades");
            On<AtividadePage>(phone, "Visita técnica ao data center");
            // Taps the tappable item bound to activity 802.
            phone.Items.First(i => i.CanTap && i.Target is View v && v.BindingContext is _TALLEMEX.Models.AtividadeDetails a && a.CodigoAtividade == 802).Tap();
            phone.WaitFor("Sim").Tap("Sim");
            // Polls the store until the server lists invite code 90001 as registered for 802.
            phone.WaitFor(() => store.Inscritos[802].Contains(90001));
            // The list then shows 802 marked for the guest, so a second tap cancels.
            phone.WaitFor(() => phone.Items.Any(i => i.CanTap && i.Target is View v && v.BindingContext is _TALLEMEX.Models.AtividadeDetails a && a.CodigoAtividade == 802 && a.PresencaConvidado));
            phone.Items.First(i => i.CanTap && i.Target is View v && v.BindingContext is _TALLEMEX.Models.AtividadeDetails a && a.CodigoAtividade == 802).Tap();
            phone.WaitFor("Sim").Tap("Sim");
            phone.WaitFor(() => !store.Inscritos[802].Contains(90001));
        }

        [Fact]
        public void LodgingFlightsAndTransfer()
        {
            using var phone = SignIn();
            Menu(phone, "Hospedagem & transfer");
            On<HospedagemPage>(phone, "Hotel Central");
            Assert.True(phone.Shows("Confins"));
            phone.Tap("E-mail:");
            // Tapping the e-mail line opens a mailto URI, which the headless platform records.
            Assert.StartsWith("mailto:", Headless.LastOpenedUri.ToString());
            phone.Tap("Telefone:");
            // The phone line is passed to the dialer as this number.
            Assert.Equal("+551130000000", Xamarin.Essentials.PhoneDialer.Dialed.Last());
        }

        [Fact]
        public void RegistrationWebPage()
        {
            store.Event0["eventoAtivo"] = false;
            using var phone = SignIn();
            Menu(phone, "Sua inscrição");
            // The page shows the registration address built with Ana's invite code.
            On<InscricaoPage>(phone, "/cio/90001/redir/inscricaomobile");
            // Loading has finished once the address shows.
            Assert.False(((_TALLEMEX.ViewModels.BaseViewModel)phone.Page.BindingContext).LoadingValues);
        }

        [Fact]
        public void TransparencyWebPage()
        {
            using var phone = SignIn();
            Menu(phone, "Transparência & Dados");
            On<TransparenciaPage>(phone, "http://portal.example/controladora/cio/90001/redir/transparenciamobile");
        }

        [Fact]
        public void Seating()
        {
            // Ana's guest type is set to Presidente before sign-in. The test then expects the
            // Ensalamento entry and a page listing Bruno Lima.
            Ana["tipoconvidadocodigo"] = (int)_TALLEMEX.Models.Enums.TipoConvidadoEnum.Presidente;
            using var phone = SignIn();
            Menu(phone, "Ensalamento 4Interactings");
            On<EnsalamentoPage>(phone, "Bruno Lima");
        }

        [Fact]
        public void FraternoPoints()
        {
            // Records a visit by invite code 90001 to 301 before sign-in. The Fraterno page is
            // then expected to show 10.
            store.Visitas.Add((90001, 301));
            using var phone = SignIn();
            phone.Tap("≡").Tap("Configurações");
            phone.WaitFor("FRATERNO").Tap("FRATERNO");
            On<FraternoPage>(phone, "10");
        }

        [Fact]
        public void ParticipationCertificate()
        {
            store.Respostas[90001] = new System.Collections.Generic.Dictionary<string, string> { ["1"] = "5" };
            foreach (var a in store.Seed["agenda"].AsArray()) a["DataInicio"] = Store.Iso(DateTime.Now.AddDays(-1));
            using var phone = SignIn();
            Menu(phone, "Certificado");
            phone.WaitFor(() => phone.Page is CertificadoPage && phone.Items.Any(i => i.Text == "EMITIR CERTIFICADO" && i.CanTap));
            phone.Tap("EMITIR CERTIFICADO");
            // The certificate detail page is expected to show text containing "html (".
            phone.WaitFor(() => phone.Page is CertificadoDetailPage && phone.Shows("html ("));
            Assert.True(phone.Shows("file:///android_asset/pdfjs/build/pdf.js found")); // the page's pdf.js is among the app's assets
        }

        [Fact]
        public void ViewAndShareAPdf()
        {
            // Share.Shared is static, so the count before this test is the baseline.
            var shared = Xamarin.Essentials.Share.Shared.Count;
            using var phone = SignIn();
            Menu(phone, "Informações Gerais");
            On<AtividadesTecnicasPage>(phone, "Estratégia de TI").Tap("Estratégia de TI");
            // Waits for a visible button bound to a command, so the detail has finished loading.
            phone.WaitFor(() => phone.Page is AtividadesTecnicasDetailPage && phone.Items.Any(i => i.Target is Button b && b.IsVisible && b.Command != null));
            phone.Items.Last(i => i.Target is Button).Tap();
            // The viewer URL carries the PDF's address on this server. The arrow button shares
            // that file.
            On<PdfPage>(phone, "pdfjs/web/viewer.html?file=" + host + "/public/resources/files/material.pdf").Tap("\u2197");
            phone.WaitFor(() => Xamarin.Essentials.Share.Shared.Count > shared);
            Assert.EndsWith("material.pdf", Xamarin.Essentials.Share.Shared.Last());
            // without the storage permission nothing more is shared and the user is told
            Plugin.Permissions.CrossPermissions.Answer = Plugin.Permissions.Abstractions.PermissionStatus.Denied;
            try
            {
                // With the permission denied, the tap ends in the denial message.
                phone.Tap("\u2197").WaitFor("Permissão negada");
                // Only the first share is recorded, one above the baseline.
                Assert.Equal(shared + 1, Xamarin.Essentials.Share.Shared.Count);
            }
            finally { Plugin.Permissions.CrossPermissions.Answer = Plugin.Permissions.Abstractions.PermissionStatus.Granted; }
        }
    }
}
