/*
 * Drives the app through the Phone harness as Bruno, from the login screen and the terms to the
 * contacts list, its Excel export, contact invites, adding a contact by QR code, the conversation
 * list and the chat. The server's store is edited directly, under its lock, to stage invites,
 * consents and extra users before the app acts on them. Carla joins the server's SignalR chat hub
 * from a background task so messages can travel both ways. Stored messages are checked through the
 * app's own contact database. The last test starts its own server so it can stop it and restart
 * the app offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace TALLEMEX.Tests
{
    // Contacts, card requests and chat, from the start through MainActivity against the server stand-in.
    // Bruno (502) and Carla (503) are contacts with one unread message from Carla.
    public class ContactsAndChatTests
    {

        /// <summary>
        /// Takes the phone to the home page as the given user. It waits for any field that can be
        /// typed in, fills the fields matched by the texts "email" and "senha", taps LOGIN, accepts
        /// the terms, then waits, with the longer limit of 20, for DetailPage with the terms prompt
        /// gone. A phone already started can be passed in, as the offline test does to aim the app
        /// at its own server.
        /// </summary>
        static Phone SignIn(string email, string senha, Phone phone = null)
        {
            phone ??= Phone.Start();
            try
            {
                phone.WaitFor(() => phone.Items.Any(i => i.CanType)).Type("email", email).Type("senha", senha).Items.First(i => i.Text == "LOGIN").Tap();
                phone.WaitFor("Li e aceito").Tap("Aceitar");
                return phone.WaitFor(() => phone.Page is _TALLEMEX.View.DetailPage && !phone.Shows("Aceitar"), 20);
            }
            catch
            {
                // The caller's using block never receives a phone that failed here, so it is
                // disposed before the exception is rethrown.
                phone.Dispose();
                throw;
            }
        }

        // The other person, on the server's own chat hub (runs off the phone's main thread).
        static HubConnection Other(Phone phone, string email, string senha, List<string> received)
        {
            // Blocking on GetResult keeps the helper synchronous for the test, while the awaits
            // inside run on a pool thread.
            return Task.Run(async () =>
            {
                // Logs in through the REST endpoint with the form fields the server reads. The
                // Token field of the JSON reply is then handed to the hub through
                // AccessTokenProvider whenever it connects.
                var login = Newtonsoft.Json.Linq.JObject.Parse(await (await new HttpClient().PostAsync(phone.Api + "/api/login", new FormUrlEncodedContent(
                    new Dictionary<string, string> { ["emailUsuario"] = email, ["senhaUsuario"] = senha }))).Content.ReadAsStringAsync());
                var hub = new HubConnectionBuilder().WithUrl(phone.Api + "/chatHub", o => o.AccessTokenProvider = () => Task.FromResult((string)login["Token"])).Build();
                // Only the Texto of each ReceiveMessage payload is kept. The list is locked
                // because the handler runs on the connection's thread while the test polls the
                // same list.
                hub.On<System.Text.Json.JsonElement>("ReceiveMessage", m => { lock (received) received.Add(m.GetProperty("Texto").GetString()); });
                await hub.StartAsync();
                return hub;
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Flattens the messages of every contact that the app's database helper returns for the
        /// user code into one list, so a test can search all of that user's stored messages at
        /// once.
        /// </summary>
        static List<Mensagem> Stored(int codigousuario) =>
            Task.Run(async () => (await new ContatoDatabaseHelper<ContatoDatabaseContext>().GetContatosAsync(codigousuario)).SelectMany(c => c.Mensagens).ToList()).GetAwaiter().GetResult();

        [Fact]
        public void ContactsListAndSearch()
        {
            using (var phone = SignIn("bruno.lima@tallemex.test", "bruno123"))
            {
                // Carla's row appears only once the list has loaded, so the search below filters a
                // filled list.
                phone.Tap("≡").WaitFor("Contatos").Tap("Contatos").WaitFor("Carla Mendes");
                Assert.IsType<_TALLEMEX.View.ContatosPage>(phone.Page);
                ((_TALLEMEX.ViewModels.ContatosViewModel)phone.Page.BindingContext).SearchText = "zzz";
                // Pump lets the UI apply the new SearchText from the view model before the check
                // that no contact matches "zzz".
                phone.Pump();
                Assert.False(phone.Shows("Carla Mendes"));
            }
        }

        [Fact]
        public void ExportsContactsToExcel()
        {
            using (var phone = SignIn("bruno.lima@tallemex.test", "bruno123"))
            {
                // the export does nothing while the page is still loading (its invites): tap once that is done
                phone.Tap("≡").WaitFor("Contatos").Tap("Contatos").WaitFor(() => phone.Shows("Carla Mendes") && phone.Page.BindingContext is _TALLEMEX.ViewModels.ContatosViewModel { LoadingValues: false });
                // Share.Shared is static and may hold files shared by earlier tests, so only
                // entries under this phone's data directory count.
                phone.Tap("EXPORTAR CONTATOS").WaitFor(() => Xamarin.Essentials.Share.Shared.Any(f => f.StartsWith(phone.DataDir)));
                var path = Xamarin.Essentials.Share.Shared.Last(f => f.StartsWith(phone.DataDir));
                Assert.EndsWith("Contatos.xlsx", path);
                // Opens the workbook read-only and looks for the contact's name in the first
                // worksheet's text.
                using (var xlsx = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(path, false))
                    Assert.Contains("Carla Mendes", xlsx.WorkbookPart.WorksheetParts.First().Worksheet.InnerText);
            }
        }

        [Fact]
        public void ContactRequestsIgnoreAcceptAndAcceptAll()
        {
            using (var phone = SignIn("bruno.lima@tallemex.test", "bruno123"))
            {
                // four invites to Bruno: Ana's and three more people's
                var store = phone.Store;
                // The server handles the app's requests on other threads, so the seed changes are
                // made under the store's lock.
                lock (store.Lock)
                {
                    foreach (var cu in new[] { 504, 505, 506 })
                    {
                        // Each new person is a deep copy of the first user with its own user code,
                        // invite code 90000 plus that code, and name. For example, 504 becomes
                        // invite code 90504, named Pessoa 504.
                        var u = (System.Text.Json.Nodes.JsonObject)store.Users[0].DeepClone();
                        u["codigousuario"] = cu; u["codigoconvidado"] = 90000 + cu; u["nomeusuario"] = "Pessoa " + cu;
                        store.Users.Add(u);
                    }
                    // Four (inviter, invited) pairs, all invited 502.
                    foreach (var cu in new[] { 501, 504, 505, 506 }) store.Invites.Add((cu, 502));
                }
                phone.Tap("≡").WaitFor("Contatos").Tap("Contatos").WaitFor("PEDIDOS DE CONTATO").Tap("PEDIDOS DE CONTATO").WaitFor("ACEITAR TODOS");
                phone.Tap("IGNORAR").WaitFor("Tem certeza").Tap("Sim");
                var convites = (_TALLEMEX.ViewModels.ContatosConviteViewModel)phone.Page.BindingContext;
                phone.WaitFor(() => !convites.IsLoading).Tap("ACEITAR TROCA").WaitFor("O contato foi aceito").Tap("OK");
                phone.WaitFor(() => !convites.IsLoading).Tap("ACEITAR TODOS").WaitFor("Os contatos foram aceitos").Tap("OK");
                phone.WaitFor(() => phone.Page is _TALLEMEX.View.ContatosPage).WaitFor("Pessoa 506");
                // Every one of the three new users ends up as a contact of 502; 501, whose invite
                // was ignored, does not.
                Assert.All(new[] { 504, 505, 506 }, cu => Assert.Contains((502, cu), store.Contacts));
                Assert.DoesNotContain((502, 501), store.Contacts);
                // Accepting also queues a pending message for 504 whose submessagent text says the
                // invite was accepted.
                Assert.Contains(store.Pending["504"], p => ((string)p["submessagent"]).Contains("aceitou seu convite"));
                // Ana's invite stays on the server, ignored on the phone
                phone.Back().Tap("≡").WaitFor("Contatos").Tap("Contatos").WaitFor("Pessoa 506")
                    .WaitFor(() => phone.Page.BindingContext is _TALLEMEX.ViewModels.ContatosViewModel { LoadingValues: false });
                // The absence is checked only after LoadingValues is false, so the invites have
                // loaded and the button's absence is not just the page being early.
                Assert.False(phone.Shows("PEDIDOS DE CONTATO"));
            }
        }

        [Fact]
        public void AddsAContactByQrCode()
        {
            using (var phone = SignIn("bruno.lima@tallemex.test", "bruno123"))
            {
                phone.Tap("≡").WaitFor("Contatos").Tap("Contatos").WaitFor("Carla Mendes");
                // with his card exchange turned off, the server's question leads to the card settings on "Ok"
                lock (phone.Store.Lock) phone.Store.Consents[502]["exchangecardaccept"] = false;
                phone.Tap("add").WaitFor("VIA QRCODE").Tap("VIA QRCODE").Pump();
                ZXing.Net.Mobile.Forms.ZXingScannerView.Scan("https://tallemex.example/card/90001");
                // With his exchange turned off, the server's question appears, and Ok opens the
                // card settings.
                phone.WaitFor("configurar agora").Tap("Ok").WaitFor(() => phone.Page is _TALLEMEX.View.ConfigVisitCardPage);
                lock (phone.Store.Lock) phone.Store.Consents[502]["exchangecardaccept"] = true;

                phone.Back().Pump().Back().WaitFor(() => phone.Page is _TALLEMEX.View.ContatosPage); // the settings, then the scanner's page
                phone.Tap("add").WaitFor("VIA QRCODE").Tap("VIA QRCODE").Pump();
                ZXing.Net.Mobile.Forms.ZXingScannerView.Scan("https://tallemex.example/card/90001");
                // The same code, scanned with the exchange back on, now ends in the request
                // confirmation.
                phone.WaitFor("TROCA SOLICITADA").Tap("Ok");
            }
        }

        [Fact]
        public void ConversationsWithUnreadCount()
        {
            using (var phone = SignIn("bruno.lima@tallemex.test", "bruno123"))
            {
                // A filled ListaContatosBackup shows the message service has loaded the contacts.
                // Opening Mensagem earlier could show an empty list.
                phone.WaitFor(() => MessageService.GetInstance().ListaContatosBackup.Count > 0);
                phone.Tap("Mensagem").WaitFor("Carla Mendes");
                Assert.IsType<_TALLEMEX.View.MensagemContatoPage>(phone.Page);
                Assert.True(phone.Shows("Olá Bruno, vamos conversar no stand?"));
                // The tab title counts Carla's one unread message.
                Assert.True(phone.Shows("Mensagem (1)"));
            }
        }

        [Fact]
        public void ChatSendsReceivesAndMarksRead()
        {
            using (var phone = SignIn("bruno.lima@tallemex.test", "bruno123"))
            {
                var received = new List<string>();
                // Carla connects before Bruno opens the chat, so her hub already receives what he
                // sends.
                var carla = Other(phone, "carla.mendes@tallemex.test", "carla123", received);
                phone.WaitFor(() => MessageService.GetInstance().ListaContatosBackup.Count > 0);
                phone.Tap("Mensagem").WaitFor("Carla Mendes").Tap("Carla Mendes").WaitFor(() => phone.Page is _TALLEMEX.View.MensagemPage);
                // the chat marks the unread messages read as it opens (one hub call each): type once that is done
                var chat = (_TALLEMEX.ViewModels.MensagemViewModel)phone.Page.BindingContext;
                phone.WaitFor(() => chat.Contato.Mensagens.All(m => m.Lida) && !chat.LoadingValues);
                // The send counts as done only once Carla's handler has recorded the text. The
                // list is read under the same lock the handler takes.
                phone.Type("", "Oi Carla, combinado!").Tap("send_mesage").WaitFor(() => { lock (received) return received.Contains("Oi Carla, combinado!"); });

                // Carla sends to user 502 through the hub's SendMessage. The call blocks on a pool
                // task like the other hub calls.
                Task.Run(() => carla.InvokeAsync<int>("SendMessage", 502, "Até já, Bruno", "Carla")).GetAwaiter().GetResult();
                phone.WaitFor("Até já, Bruno");
                // With the chat open, the incoming message is stored as already read. Polling
                // waits for that database write.
                phone.WaitFor(() => Stored(502).Any(m => m.Texto == "Até já, Bruno" && m.Lida));
                // Bruno's own message is stored as sent by him with status "enviada".
                Assert.Contains(Stored(502), m => m.Texto == "Oi Carla, combinado!" && m.IsSender && m.Status == "enviada");
                Task.Run(() => carla.DisposeAsync().AsTask()).GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void MessageWithTheChatClosedIsNotifiedAndContactsStayOffline()
        {
            // Port 0 lets the system pick a free port. This server belongs to this test alone, so
            // it can be stopped partway through.
            var server = TALLEMEX.Server.ServerApp.Start("http://127.0.0.1:0");
            using (var phone = SignIn("bruno.lima@tallemex.test", "bruno123", Phone.Start(server.Urls.First())))
            {
                var carla = Other(phone, "carla.mendes@tallemex.test", "carla123", new List<string>());
                // the push token is registered once the chat is connected
                var store = (TALLEMEX.Server.Store)server.Services.GetService(typeof(TALLEMEX.Server.Store));
                // A token registered for "502" means Bruno's device can be reached by push. The
                // check is made under the store's lock.
                phone.WaitFor(() => { lock (store.Lock) return store.PushTokens.ContainsValue("502"); });
                Task.Run(() => carla.InvokeAsync<int>("SendMessage", 502, "Chego às três", "Carla")).GetAwaiter().GetResult();
                // With the chat closed, the message must appear as an active Android notification
                // whose id is Carla's code 503 and whose text is the message.
                phone.WaitFor(() => Android.App.NotificationManager.FromContext(Android.App.Application.Context).GetActiveNotifications()
                    .Any(n => n.Id == 503 && n.Notification.Extras.GetString(Android.App.Notification.ExtraText) == "Chego às três"));

                // one more start online, which keeps the terms' opt-in on the phone (an offline start with none opens the terms)
                phone.Restart();
                // A positive id in the terms backup means the next, offline start can find the
                // opt-in.
                phone.WaitFor(() => new BackupService().ReadLastBackup<UserTermAppModel>()?.id > 0);
                // the app starts again offline, the server gone
                Task.Run(async () => { await carla.DisposeAsync(); await server.StopAsync(); }).GetAwaiter().GetResult();
                // The connectivity switch is static. The finally block restores Internet so later
                // tests run online.
                Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
                try
                {
                    phone.Restart();
                    // The null check on GetInstance allows for a restart in which the message
                    // service does not yet exist.
                    phone.WaitFor(() => MessageService.GetInstance()?.ListaContatosBackup.Count > 0);
                    phone.Tap("Mensagem").WaitFor("Carla Mendes");
                    // Carla's message, received before the server went away, is shown from the
                    // local backup.
                    Assert.True(phone.Shows("Chego às três"));
                }
                finally { Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet; }
            }
            (server as IDisposable).Dispose();
        }

    }
}
