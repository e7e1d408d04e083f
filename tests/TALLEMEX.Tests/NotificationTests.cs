using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using _TALLEMEX.Models;
using _TALLEMEX.Models.LogModels;
using _TALLEMEX.Service;
using Xunit;

namespace TALLEMEX.Tests
{
    public class NotificationTests
    {
        // Signs Ana in, accepts the terms and enables the card exchange: the main shell with its toolbar is on the screen.
        static Phone SignIn()
        {
            var phone = Phone.Start();
            try
            {
                phone.WaitFor("Esqueci minha senha").Type("mail", "ana.souza@tallemex.test").Type("senha", "ana123");
                phone.Items.First(i => i.Text == "LOGIN").Tap();
                phone.WaitFor(() => phone.Shows("Aceitar")).Tap("Aceitar");
                phone.WaitFor(() => phone.Shows("HABILITAR TROCA")).Items.First(i => i.Kind == "tap" && i.Text.StartsWith("HABILITAR")).Tap();
                phone.WaitFor(() => !(phone.Page is _TALLEMEX.View.CustomVisitCardPage)).Pump();
                return phone;
            }
            catch { phone.Dispose(); throw; }
        }

        // What the server's push relay keeps for the phone, handed to the app as the device hands a push (the phone stand-in's "fetch").
        static int Fetch(Phone phone, string query)
        {
            var json = new HttpClient().GetStringAsync($"{phone.Api}/push/pending?{query}").Result;
            var pushes = JsonDocument.Parse(json).RootElement.GetProperty("pushes").EnumerateArray().ToList();
            foreach (var p in pushes)
                Firebase.Messaging.FirebaseMessagingService.Deliver(p.EnumerateObject().ToDictionary(x => x.Name, x => x.Value.ToString()));
            phone.Pump();
            return pushes.Count;
        }

        static void Send(Phone phone, string json) =>
            new HttpClient().PostAsync($"{phone.Api}/api/notifications", new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

        static Android.Service.Notification.StatusBarNotification[] Shown() =>
            Android.App.NotificationManager.FromContext(Android.App.Application.Context).GetActiveNotifications();

        // The bell carries the unread count; tapping it lists the user's notifications.
        [Fact]
        public void BellShowsTheUnreadCountAndOpensTheList()
        {
            using var phone = SignIn();
            phone.Tap("Notificação (1)");
            phone.WaitFor("Bem-vinda ao evento");
            Assert.IsType<_TALLEMEX.View.NotificacaoPage>(phone.Page);
        }

        // The token is registered at sign-in, a push for the user reaches the phone as a system
        // notification, and tapping it opens the app on the notification, which is then read and its push cancelled.
        [Fact]
        public void PushReachesThePhoneAndOpensTheNotification()
        {
            using var phone = SignIn();
            var token = new BackupService().ReadLastBackup<PushModel>().TokenPush;
            Send(phone, "{\"userssends\":\"501\",\"titulont\":\"Sala nova\",\"submessagent\":\"Palestra mudou de sala\",\"message\":\"Agora na sala 3.\",\"typeofnotificationnt\":\"1\",\"AbrirPagina\":\"SEM DIRECIONAMENTO\",\"Eventname\":\"Encontro de Líderes de TI\",\"Eventcode\":\"2101\"}");
            Assert.Equal(1, Fetch(phone, "token=" + token));
            Func<Android.Service.Notification.StatusBarNotification[]> sent = () => Shown().Where(n => n.Notification.Extras.GetString(Android.App.Notification.ExtraTitle) == "Sala nova").ToArray();
            var note = Assert.Single(sent());
            Android.App.Application.Current.Finish();
            note.Notification.ContentIntent.Send();
            phone.WaitFor(() => phone.Page is _TALLEMEX.View.NotificacoesDetailPage).WaitFor("Agora na sala 3.");
            phone.WaitFor(() => sent().Length == 0).WaitFor("Notificação (1)");
        }

        // Every page shown counts one more use of its name.
        [Fact]
        public void PagesCountTheirUse()
        {
            using var phone = SignIn();
            phone.Tap("Notificação").WaitFor("Bem-vinda ao evento").Back().Pump().Tap("Notificação").WaitFor("Bem-vinda ao evento");
            var uses = new BackupService().ReadLastBackup<UseAppModel>(true).ToList();
            Assert.Equal(1, uses.Single(u => u.PageNameUsedThis == "NOTIFICACAOPAGE").CountUsedThis);
        }
    
        // Opens a notification the server sent to Ana as the user does: the push is fetched, its system notification tapped.
        static void Open(Phone phone, string page, string link = "")
        {
            Send(phone, "{\"userssends\":\"501\",\"titulont\":\"Aviso\",\"submessagent\":\"Veja\",\"message\":\"Confira.\",\"typeofnotificationnt\":\"1\",\"AbrirPagina\":\"" + page
                + "\",\"urlLink\":\"" + link + "\",\"Eventname\":\"Encontro de Líderes de TI\",\"Eventcode\":\"2101\"}");
            Fetch(phone, "user=501");
            Android.App.Application.Current?.Finish();
            Shown().Last().Notification.ContentIntent.Send();
            phone.WaitFor(() => phone.Page is _TALLEMEX.View.NotificacoesDetailPage).WaitFor("Confira.");
        }

        // The action button opens the notification's link in the browser ("CLIQUE AQUI"), or the app page its label names.
        [Fact]
        public void NotificationActionOpensTheLinkOrThePage()
        {
            using var phone = SignIn();
            Open(phone, "CLIQUE AQUI", "https://example.org/programa");
            phone.WaitFor("CLIQUE AQUI").Tap("CLIQUE AQUI").Pump();
            Assert.Equal("https://example.org/programa", Xamarin.Forms.Platform.Android.Headless.LastOpenedUri?.ToString());
            Open(phone, "Agenda");
            phone.WaitFor("Agenda").Tap("Agenda").WaitFor(() => phone.Page is _TALLEMEX.View.AgendaPage);
        }

        // A category turned off in the settings is kept by the server, which then holds back its pushes.
        [Fact]
        public void PreferenceTurnedOffStopsThePushes()
        {
            using var phone = SignIn();
            phone.Tap("≡").Pump();
            phone.Tap("Configurações").WaitFor("NOTIFICAÇÕES").Tap("NOTIFICAÇÕES").WaitFor(() => phone.Page is _TALLEMEX.View.CustomizedNotificationPage).Pump();
            phone.Items.First(i => i.Kind == "switch").Tap();
            phone.Pump();
            Send(phone, "{\"userssends\":\"501\",\"titulont\":\"Aviso\",\"submessagent\":\"Veja\",\"message\":\"Confira.\",\"AbrirPagina\":\"SEM DIRECIONAMENTO\"}");
            Assert.Equal(0, Fetch(phone, "user=501"));
        }
    
        // Accepting a card-exchange request from its notification completes the exchange and tells the inviter.
        [Fact]
        public void AcceptingACardRequestTellsTheInviter()
        {
            using var phone = SignIn();
            var http = new HttpClient();
            var login = JsonDocument.Parse(http.PostAsync($"{phone.Api}/api/login", new FormUrlEncodedContent(new Dictionary<string, string> { ["emailUsuario"] = "bruno.lima@tallemex.test", ["senhaUsuario"] = "bruno123" })).Result.Content.ReadAsStringAsync().Result);
            http.DefaultRequestHeaders.Add("Authorization", "Bearer " + login.RootElement.GetProperty("Token").GetString());
            http.PostAsync($"{phone.Api}/api/cartoes", new FormUrlEncodedContent(new Dictionary<string, string> { ["codigousuariodestinatario"] = "501" })).Result.EnsureSuccessStatusCode();
            void Open()
            {
                Send(phone, "{\"userssends\":\"501\",\"titulont\":\"90002\",\"submessagent\":\"Bruno quer trocar cartões\",\"message\":\"Confira.\",\"typeofnotificationnt\":\"0\",\"AbrirPagina\":\"ACEITAR\",\"usersremove\":\"502\",\"Eventname\":\"Encontro de Líderes de TI\",\"Eventcode\":\"2101\"}");
                Fetch(phone, "user=501");
                Shown().Last().Notification.ContentIntent.Send();
                phone.WaitFor(() => phone.Page is _TALLEMEX.View.NotificacoesDetailPage).WaitFor("ACEITAR");
            }
            Android.App.Application.Current?.Finish();
            Open();
            // with her card exchange turned off, the server's question leads to the card settings on "Ok"
            lock (phone.Store.Lock) phone.Store.Consents[501]["exchangecardaccept"] = false;
            phone.Tap("ACEITAR").WaitFor("configurar agora").Tap("Ok").WaitFor(() => phone.Page is _TALLEMEX.View.ConfigVisitCardPage);
            lock (phone.Store.Lock) phone.Store.Consents[501]["exchangecardaccept"] = true;
            phone.Back().WaitFor(() => phone.Page is _TALLEMEX.View.DetailPage);
            Open();
            phone.Tap("ACEITAR").WaitFor("O contato foi aceito").Tap("OK").Pump();
            Assert.Equal(1, Fetch(phone, "user=502"));
        }
    }
}
