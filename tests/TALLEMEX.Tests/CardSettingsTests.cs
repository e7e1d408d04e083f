using System;
using System.IO;
using System.Linq;
using _TALLEMEX.View;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace TALLEMEX.Tests
{
    public class CardSettingsTests
    {
        // Waits until the page on the screen, with no popup or dialog over it, is of the type and its view model has loaded.
        static T Loaded<T>(Phone phone) where T : Page
        {
            phone.WaitFor(() => phone.Page is T && phone.Page.BindingContext is BaseViewModel vm && !vm.LoadingValues && phone.Items[0].Kind == "page");
            return (T)phone.Page;
        }

        // Signs Ana in and accepts the terms: her first access lands on the card-exchange opt-in.
        static Phone FirstAccess()
        {
            var phone = Phone.Start();
            try
            {
                phone.WaitFor("Esqueci minha senha").Type("mail", "ana.souza@tallemex.test").Type("senha", "ana123");
                phone.Items.First(i => i.Text == "LOGIN").Tap();
                phone.WaitFor(() => phone.Shows("Aceitar")).Tap("Aceitar");
                Loaded<CustomVisitCardPage>(phone);
                return phone;
            }
            catch { phone.Dispose(); throw; }
        }

        // ... then enables the card exchange and opens the settings from the side menu.
        static Phone Settings(Action<Phone> before = null)
        {
            var phone = FirstAccess();
            try
            {
                phone.Items.First(i => i.Kind == "tap" && i.Text.StartsWith("HABILITAR")).Tap();
                phone.WaitFor(() => phone.Page is DetailPage).WaitFor("≡").Tap("≡").Pump();
                before?.Invoke(phone);
                phone.Tap("Configurações");
                Loaded<ConfiguracoesPage>(phone);
                return phone;
            }
            catch { phone.Dispose(); throw; }
        }

        static Xamarin.Forms.Platform.Android.Item At(Phone phone, object view) => phone.Items.First(i => i.Target == view);

        static _TALLEMEX.UI.Controls.CardView Card(Phone phone)
        {
            for (var e = phone.Find("Ana Souza").Target as Element; e != null; e = e.Parent)
                if (e is _TALLEMEX.UI.Controls.CardView c) return c;
            return null;
        }

        // The first access asks for the card exchange; the sharing chosen is kept by the server and home opens.
        [Fact]
        public void FirstAccessEnablesTheCardExchange()
        {
            using var phone = FirstAccess();
            var page = (CustomVisitCardPage)phone.Page;
            At(phone, page.ExchangeemailacceptSwitch).Tap();
            phone.Tap("HABILITAR TROCA DE CARTÕES").WaitFor(() => phone.Page is DetailPage).WaitFor("AGENDA");
            var consent = phone.Store.Consents[501];
            Assert.Equal((true, false, true), ((bool)consent["emailaccept"], (bool)consent["phoneaccept"], (bool)consent["exchangecardaccept"]));
        }

        // The settings show the card as the server keeps it (colours, name), the version and the actions.
        [Fact]
        public void SettingsShowTheServersCard()
        {
            using var phone = Settings(p => p.Store.Users[0]["cartaocor"] = "0B8593,000000");
            var card = Card(phone);
            Assert.Equal((Color.FromHex("#000000"), Color.FromHex("#0B8593")), (card.StartColor, card.EndColor));
            Assert.True(phone.Shows("Versão 0.1") && phone.Shows("PERSONALIZAR CARTÃO") && phone.Shows("LOGOUT"));
        }

        // Tapping the card offers camera or gallery; a cancelled pick sends nothing, a photo taken reaches the
        // server and the card shows it.
        [Fact]
        public void PhotoTakenReachesTheServerAndTheCard()
        {
            using var phone = Settings();
            var photo = Path.Combine(phone.DataDir, "me.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 7, 0xFF, 0xD9 });
            try
            {
                Plugin.Media.CrossMedia.Photo = null;
                phone.Tap("Ana Souza").WaitFor("Escolher da galeria").Tap("Escolher da galeria").Pump();
                Assert.Empty(phone.Store.Uploads);
                Plugin.Media.CrossMedia.Photo = photo;
                phone.Tap("Tirar foto").WaitFor("carregada com sucesso").Tap("OK");
            }
            finally { Plugin.Media.CrossMedia.Photo = null; }
            Loaded<ConfiguracoesPage>(phone);
            var upload = Assert.Single(phone.Store.Uploads);
            Assert.Equal(File.ReadAllBytes(photo), upload.Value);
            Assert.EndsWith("/public/uploads/" + upload.Key, Card(phone).Img);
        }

        // A nickname with digits is refused; a valid one, the phone and its sharing are kept by the server.
        [Fact]
        public void CardSettingsRefuseDigitsAndSaveNicknameAndPhone()
        {
            using var phone = Settings();
            phone.Tap("PERSONALIZAR CARTÃO");
            var page = Loaded<ConfigVisitCardPage>(phone);
            phone.Type("Seu apelido", "Ana2").Tap("SALVAR ALTERAÇÕES").WaitFor("Não é permitido colocar números").Tap("OK");
            Assert.Equal("Ana", (string)phone.Store.Users[0]["apelidopessoa"]);
            phone.Type("Seu apelido", "Aninha").Type("Seu telefone", "11955554444");
            At(phone, page.ExchangetelefoneacceptSwitch).Tap();
            phone.Tap("SALVAR ALTERAÇÕES");
            Loaded<ConfiguracoesPage>(phone);
            phone.WaitFor("Aninha");
            var user = phone.Store.Users[0];
            Assert.Equal(("Aninha", "(11) 95555-4444", true), ((string)user["apelidopessoa"], (string)user["celularusuario"], (bool)phone.Store.Consents[501]["phoneaccept"]));
        }

        // A colour code too short is refused; a valid one with black text is kept by the server and the card shows it.
        [Fact]
        public void CardColoursRefuseAShortCodeAndSave()
        {
            using var phone = FirstAccess();
            phone.Tap("Cor do cartão");
            var page = Loaded<CustomizedCardPage>(phone);
            phone.Type("FF2D55", "12").Tap("SALVAR").WaitFor("código informado não é valido").Tap("OK");
            Assert.Equal("FF2D55,FFFFFF", (string)phone.Store.Users[0]["cartaocor"]);
            phone.Type("12", "0B8593");
            At(phone, page.CustomBlackFrame).Tap();
            phone.Tap("SALVAR").WaitFor("alterada com sucesso").Tap("OK");
            Loaded<CustomVisitCardPage>(phone);
            Assert.Equal("0B8593,000000", (string)phone.Store.Users[0]["cartaocor"]);
        }
    }
}
