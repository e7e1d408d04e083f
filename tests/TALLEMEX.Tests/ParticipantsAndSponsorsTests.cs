using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TALLEMEX.Tests
{
    // Participants, card exchange, sponsors and stands, each from the start through MainActivity.
    public class ParticipantsAndSponsorsTests
    {
        // Signs in as a seeded user and accepts the terms; the home tiles are then on the screen.
        static Phone SignIn(string email, string senha, Action<TALLEMEX.Server.Store> setUp = null)
        {
            var phone = Phone.Start();
            // setUp runs after the server has started but before login, so its changes are what
            // the app fetches when it signs in.
            setUp?.Invoke(phone.Store);
            // Pump first so the login screen's items exist; Type finds its box by a
            // case-insensitive substring of text or placeholder and throws when none matches.
            phone.Pump().Type("email", email).Type("senha", senha).Pump();
            // Matches the exact text, where Tap would take the first tappable item that merely
            // contains it.
            phone.Items.First(i => i.Text == "LOGIN").Tap();
            phone.WaitFor("Aceitar", 30).Tap("Aceitar");
            // a first access (Ana) opens on the card-exchange opt-in before the home tiles
            Func<bool> home = () => phone.Items.Any(i => i.CanTap && i.Text == "PARTICIPANTES");
            // Waits for either screen, so the same helper serves users who see the card-exchange
            // opt-in and users who go straight to the home tiles.
            phone.WaitFor(() => home() || phone.Shows("HABILITAR TROCA DE CARTÕES"));
            // The opt-in is accepted only when it is shown; the helper returns only once the
            // PARTICIPANTES tile is tappable.
            if (!home()) phone.Tap("HABILITAR TROCA DE CARTÕES").WaitFor(home);
            return phone;
        }

        static Phone Bruno(Action<TALLEMEX.Server.Store> setUp = null) => SignIn("bruno.lima@tallemex.test", "bruno123", setUp);

        // Buttons in a list header are not on the screen walker: tap them as the finger would.
        static void TapInPage(Phone phone, string text)
        {
            // Takes the first ListView in the page that has a header; First throws if the page has
            // none.
            var header = phone.Page.Descendants().OfType<ListView>().Select(l => l.Header as Element).First(h => h != null);
            // The header itself is put ahead of its descendants because the header may be the
            // button itself.
            var button = new[] { header }.Concat(header.Descendants()).OfType<Xamarin.Forms.Button>().First(b => b.Text == text);
            ((IButtonController)button).SendClicked();
            phone.Pump();
        }

        // Carla as a sponsor (guest type 1010): the sponsor tiles, with the download buttons.
        static Phone Sponsor(Action<TALLEMEX.Server.Store> setUp = null) => SignIn("carla.mendes@tallemex.test", "carla123", setUp);

        // The text of every part of the .xlsx the app wrote (it must be a real workbook).
        static string Workbook(string path)
        {
            // An .xlsx file is a zip package, so OpenRead fails on anything that is not one.
            using var zip = System.IO.Compression.ZipFile.OpenRead(path);
            // The workbook part must be present for the package to count as a spreadsheet.
            Assert.NotNull(zip.GetEntry("xl/workbook.xml"));
            // All parts' text is joined, so a name is found whether it sits in a sheet or in
            // shared strings.
            return string.Concat(zip.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()));
        }

        [Fact]
        public void FlatParticipantsSearchAndFilterAtARelaxEvent()
        {
            // Changes the first event's tipoevento and clears one guest's checkin before sign-in;
            // the test then expects a single list and a not-arrived message for that guest.
            using var phone = Bruno(s => { s.Event0["tipoevento"] = 3088; s.UserByConvidado(90004)["checkin"] = false; });
            phone.Tap("PARTICIPANTES").WaitFor("Diego Alves");
            Assert.IsType<_TALLEMEX.View.ParticipantesPage>(phone.Page);
            // one who has not checked in has no card yet
            phone.Tap("Diego Alves").WaitFor("ainda não chegou").Tap("OK").Pump();
            // The filter is chosen by typing its own label into the item that carries it; after
            // pumping, only participants in that group remain.
            phone.Type("Executivos de empresas parceiras", "Executivos de empresas parceiras").Pump();
            Assert.True(phone.Shows("Carla Mendes"));
            Assert.False(phone.Shows("Diego Alves"));
            // Search text applies on top of the filter: a company term keeps the match, while a
            // name outside the filter leaves the empty-list message.
            phone.Items.First(i => i.Kind == "entry").Type("orbita");
            phone.Pump();
            Assert.True(phone.Shows("Carla Mendes"));
            phone.Items.First(i => i.Kind == "entry").Type("ana");
            phone.Pump().WaitFor("Nenhum participante encontrado.");
        }

        [Fact]
        public void GroupedParticipantsSearchAndFilter()
        {
            using var phone = Bruno();
            phone.Tap("PARTICIPANTES").WaitFor("Ana Souza");
            Assert.True(phone.Shows("Órbita Cloud") && phone.Shows("Diego Alves"));
            phone.Items.First(i => i.CanType).Type("ana");
            phone.Pump();
            Assert.True(phone.Shows("Ana Souza"));
            Assert.False(phone.Shows("Diego Alves"));
        }

        [Fact]
        public void SponsorExportsParticipantsToExcel()
        {
            using var phone = Sponsor();
            phone.Tap("PARTICIPANTES").WaitFor("Ana Souza");
            // The count before the tap lets the wait notice a new share rather than one left by an
            // earlier test.
            var shared = Xamarin.Essentials.Share.Shared.Count;
            phone.Tap("download").WaitFor(() => Xamarin.Essentials.Share.Shared.Count > shared);
            var file = Xamarin.Essentials.Share.Shared.Last();
            // The file must sit under this test's DataDir, the folder Phone passed to the app
            // through TALLEMEX_DATA.
            Assert.StartsWith(phone.DataDir, file);
            Assert.EndsWith(".xlsx", file);
            Assert.Contains("Ana Souza", Workbook(file));
        }

        [Fact]
        public void ConfirmedParticipantsFromANotification()
        {
            using var phone = Bruno();
            var http = new System.Net.Http.HttpClient();
            // Posts a notification through the server's API, then hands each pending push for that
            // user to the app as the device would.
            http.PostAsync(phone.Api + "/api/notifications", new System.Net.Http.StringContent("{\"userssends\":\"502\",\"titulont\":\"Aviso\",\"submessagent\":\"Veja\",\"message\":\"Confira.\",\"typeofnotificationnt\":\"1\","
                + "\"AbrirPagina\":\"Participantes Confirmados\",\"Eventname\":\"Encontro de Líderes de TI\",\"Eventcode\":\"2101\"}", System.Text.Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            var pushes = System.Text.Json.JsonDocument.Parse(http.GetStringAsync(phone.Api + "/push/pending?user=502").Result).RootElement.GetProperty("pushes");
            foreach (var p in pushes.EnumerateArray())
                Firebase.Messaging.FirebaseMessagingService.Deliver(p.EnumerateObject().ToDictionary(x => x.Name, x => x.Value.ToString()));
            phone.Pump();
            // Finishing the activity first makes the notification tap start the app from its
            // intent, as from a closed app.
            Android.App.Application.Current.Finish();
            Android.App.NotificationManager.FromContext(Android.App.Application.Context).GetActiveNotifications().Last().Notification.ContentIntent.Send();
            phone.WaitFor("Participantes Confirmados").Tap("Participantes Confirmados");
            phone.WaitFor(() => phone.Page is _TALLEMEX.View.ParticipantesConfirmadosPage && phone.Shows("Carla Mendes") && phone.Shows("Ana Souza"));
            // The search entry only appears after the search icon is tapped, so the test waits for
            // it before typing.
            phone.Tap("Busca.png").WaitFor(() => phone.Items.Any(i => i.Kind == "entry")).Items.First(i => i.Kind == "entry").Type("orbita");
            phone.Pump();
            Assert.False(phone.Shows("Ana Souza"));
            phone.Tap("Carla Mendes").WaitFor(() => phone.Page is _TALLEMEX.View.ParticipantesDetailPage);
        }

        [Fact]
        public void CardExchangeReachesTheOtherUser()
        {
            using var phone = Bruno();
            phone.Tap("PARTICIPANTES").WaitFor("Ana Souza").Tap("Ana Souza").WaitFor("TROCAR CARTÃO DE VISITAS");
            // The view model's flags gate the exchange button, so the tap waits until the exchange
            // is available and loading has ended.
            var card = (_TALLEMEX.ViewModels.ParticipantesDetailViewModel)phone.Page.BindingContext;
            phone.WaitFor(() => card.TrocaDisponivel && !card.LoadingValues).Tap("TROCAR CARTÃO DE VISITAS");
            phone.WaitFor("TROCA SOLICITADA");
            Assert.Contains((502, 501), phone.Store.Invites);
            phone.Tap("Ok").WaitFor("TROCA PENDENTE");
        }

        [Fact]
        public void CompanyCardExchangesWithAllMembers()
        {
            // Ana has Carla's invitation, so exchanging with Órbita Cloud's members completes it.
            using var phone = SignIn("ana.souza@tallemex.test", "ana123");
            phone.Tap("PARTICIPANTES").WaitFor("Órbita Cloud").Tap("Órbita Cloud").WaitFor("Carla Mendes");
            // This button lives in the list header, which the screen walker does not list.
            TapInPage(phone, "TROCAR COM TODOS");
            phone.WaitFor("TROCA EFETUADA");
            Assert.Contains((501, 503), phone.Store.Contacts);
        }

        [Fact]
        public void EmailAndCallAContact()
        {
            using var phone = Bruno();
            phone.Tap("≡").Tap("Contatos").WaitFor("Carla Mendes").Tap("Carla Mendes").WaitFor("ENVIAR E-MAIL").Tap("ENVIAR E-MAIL");
            // LastOpenedUri holds the last URI the app launched, here a mailto built from the
            // contact's address.
            Assert.Equal("mailto:carla.mendes@tallemex.test", Headless.LastOpenedUri?.ToString());
            // Carla does not share her phone: the dialer stays closed and the user is told.
            phone.Tap("LIGAR").WaitFor("não está compartilhando o telefone");
        }

        [Fact]
        public void BlockAndUnblockAContact()
        {
            using var phone = Bruno();
            phone.Tap("≡").Tap("Contatos").WaitFor("Carla Mendes").Tap("Carla Mendes").WaitFor("BLOQUEAR CONTATO");
            var card = (_TALLEMEX.ViewModels.ParticipantesDetailViewModel)phone.Page.BindingContext;
            phone.WaitFor(() => !card.LoadingValues).Tap("BLOQUEAR CONTATO");
            phone.WaitFor("DESBLOQUEAR CONTATO");
            Assert.Contains((502, 503), phone.Store.Blocks);
            // Unblocking is checked in the Store, where the pair must disappear.
            phone.Tap("DESBLOQUEAR CONTATO").WaitFor(() => !phone.Store.Blocks.Contains((502, 503)));
        }

        [Fact]
        public void ParticipantReportAfterTheEvent()
        {
            // Moves every agenda item's end to yesterday, so the event counts as over and the
            // report is offered.
            using var phone = Sponsor(s => { foreach (var a in s.Seed["agenda"].AsArray()) a["DataTermino"] = TALLEMEX.Server.Store.Iso(DateTime.Now.AddDays(-1)); });
            phone.Tap("Relatório de").WaitFor("Faça aqui o download");
            // The server's record of the download is the signal that the export finished.
            phone.Tap("DOWNLOAD DO RELATÓRIO").WaitFor(() => phone.Store.OptinsRelatorio.Count == 1);
            var file = Xamarin.Essentials.Share.Shared.Last();
            Assert.StartsWith(phone.DataDir, file);
            Assert.Contains("Ana Souza", Workbook(file));
            phone.WaitFor("apenas uma vez por evento").Tap("Abrir").Pump();
            Assert.Equal(file, Xamarin.Essentials.Launcher.Opened.Last());
        }

        [Fact]
        public void PartnerGridOpensSponsorDetailAndFolder()
        {
            using var phone = Bruno();
            phone.Tap("EMPRESAS").WaitFor("Patrocinador Master");
            Assert.True(phone.Shows("Vértice Dados"));
            // A logo's item text is its image source, so the first tappable item ending in
            // blank.png is a sponsor tile.
            phone.Items.First(i => i.CanTap && i.Text != null && i.Text.EndsWith("blank.png")).Tap();
            phone.WaitFor("Nuvem gerenciada para empresas.").Tap("Folder do patrocinador").WaitFor("material.pdf");
        }

        [Fact]
        public void StandVisitByQrCode()
        {
            // both stands count on the progress gauge
            using var phone = Bruno(store => store.Seed["stands"][0]["possuimultiplo"] = true);
            phone.Tap("QR\nCODE").WaitFor("LEITOR DE QR CODE").Tap("LEITOR DE QR CODE").Pump();
            Assert.Equal(1, ZXing.Net.Mobile.Forms.ZXingScannerView.Scan("301"));
            // The visit is recorded on the server as a pair of guest and stand codes.
            phone.WaitFor(() => phone.Store.Visitas.Contains((90002, 301)));
            phone.Back().WaitFor("Pontos no Programa Fraterno");
            phone.WaitFor("10");
            // the progress gauge counts the visit: one of the two, short of the goal
            var gauge = ((_TALLEMEX.View.QrCodeScanPage)phone.Page).grafico;
            // With both stands counting, a single visit gives the gauge one entry of value 1.
            phone.WaitFor(() => gauge.Chart?.Entries.Single().Value == 1);
        }
    }
}
