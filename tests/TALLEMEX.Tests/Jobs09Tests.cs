using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TALLEMEX.Tests
{
    // Jobs 32-45 (issue 9): participants, card exchange, sponsors and stands, each from the start through MainActivity.
    public class Jobs09Tests
    {
        // Signs in as a seeded user and accepts the terms; the home tiles are then on the screen.
        static Phone SignIn(string email, string senha, Action<TALLEMEX.Server.Store> setUp = null)
        {
            var phone = Phone.Start();
            setUp?.Invoke(phone.Store);
            phone.Pump().Type("email", email).Type("senha", senha).Pump();
            phone.Items.First(i => i.Text == "LOGIN").Tap();
            phone.WaitFor("Aceitar", 30).Tap("Aceitar");
            // a first access (Ana) opens on the card-exchange opt-in before the home tiles
            Func<bool> home = () => phone.Items.Any(i => i.CanTap && i.Text == "PARTICIPANTES");
            phone.WaitFor(() => home() || phone.Shows("HABILITAR TROCA DE CARTÕES"));
            if (!home()) phone.Tap("HABILITAR TROCA DE CARTÕES").WaitFor(home);
            return phone;
        }

        static Phone Bruno(Action<TALLEMEX.Server.Store> setUp = null) => SignIn("bruno.lima@tallemex.test", "bruno123", setUp);

        // Buttons in a list header are not on the screen walker: tap them as the finger would.
        static void TapInPage(Phone phone, string text)
        {
            var header = phone.Page.Descendants().OfType<ListView>().Select(l => l.Header as Element).First(h => h != null);
            var button = new[] { header }.Concat(header.Descendants()).OfType<Xamarin.Forms.Button>().First(b => b.Text == text);
            ((IButtonController)button).SendClicked();
            phone.Pump();
        }

        [Fact]
        public void Job33_GroupedParticipantsSearchAndFilter()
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
        public void Job36_CardExchangeReachesTheOtherUser()
        {
            using var phone = Bruno();
            phone.Tap("PARTICIPANTES").WaitFor("Ana Souza").Tap("Ana Souza").WaitFor("TROCAR CARTÃO DE VISITAS");
            var card = (_TALLEMEX.ViewModels.ParticipantesDetailViewModel)phone.Page.BindingContext;
            phone.WaitFor(() => card.TrocaDisponivel && !card.LoadingValues).Tap("TROCAR CARTÃO DE VISITAS");
            phone.WaitFor("TROCA SOLICITADA");
            Assert.Contains((502, 501), phone.Store.Invites);
            phone.Tap("Ok").WaitFor("TROCA PENDENTE");
        }

        [Fact]
        public void Job37_CompanyCardExchangesWithAllMembers()
        {
            // Ana has Carla's invitation, so exchanging with Órbita Cloud's members completes it.
            using var phone = SignIn("ana.souza@tallemex.test", "ana123");
            phone.Tap("PARTICIPANTES").WaitFor("Órbita Cloud").Tap("Órbita Cloud").WaitFor("Carla Mendes");
            TapInPage(phone, "TROCAR COM TODOS");
            phone.WaitFor("TROCA EFETUADA");
            Assert.Contains((501, 503), phone.Store.Contacts);
        }

        [Fact]
        public void Job38_EmailAndCallAContact()
        {
            using var phone = Bruno();
            phone.Tap("≡").Tap("Contatos").WaitFor("Carla Mendes").Tap("Carla Mendes").WaitFor("ENVIAR E-MAIL").Tap("ENVIAR E-MAIL");
            Assert.Equal("mailto:carla.mendes@tallemex.test", Headless.LastOpenedUri?.ToString());
            // Carla does not share her phone: the dialer stays closed and the user is told.
            phone.Tap("LIGAR").WaitFor("não está compartilhando o telefone");
        }

        [Fact]
        public void Job39_BlockAndUnblockAContact()
        {
            using var phone = Bruno();
            phone.Tap("≡").Tap("Contatos").WaitFor("Carla Mendes").Tap("Carla Mendes").WaitFor("BLOQUEAR CONTATO");
            var card = (_TALLEMEX.ViewModels.ParticipantesDetailViewModel)phone.Page.BindingContext;
            phone.WaitFor(() => !card.LoadingValues).Tap("BLOQUEAR CONTATO");
            phone.WaitFor("DESBLOQUEAR CONTATO");
            Assert.Contains((502, 503), phone.Store.Blocks);
            phone.Tap("DESBLOQUEAR CONTATO").WaitFor(() => !phone.Store.Blocks.Contains((502, 503)));
        }

        [Fact]
        public void Job41_42_PartnerGridOpensSponsorDetailAndFolder()
        {
            using var phone = Bruno();
            phone.Tap("EMPRESAS").WaitFor("Patrocinador Master");
            Assert.True(phone.Shows("Vértice Dados"));
            phone.Items.First(i => i.CanTap && i.Text != null && i.Text.EndsWith("blank.png")).Tap();
            phone.WaitFor("Nuvem gerenciada para empresas.").Tap("Folder do patrocinador").WaitFor("material.pdf");
        }

        [Fact]
        public void Job43_StandVisitByQrCode()
        {
            using var phone = Bruno();
            phone.Tap("QR\nCODE").WaitFor("LEITOR DE QR CODE").Tap("LEITOR DE QR CODE").Pump();
            Assert.Equal(1, ZXing.Net.Mobile.Forms.ZXingScannerView.Scan("301"));
            phone.WaitFor(() => phone.Store.Visitas.Contains((90002, 301)));
            phone.Back().WaitFor("Pontos no Programa Fraterno");
            phone.WaitFor("10");
        }
    }
}
