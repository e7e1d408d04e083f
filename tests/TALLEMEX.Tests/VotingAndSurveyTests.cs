using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace TALLEMEX.Tests
{
    // Awards, voting and the satisfaction survey, each from the app's start against the server stand-in.
    public class VotingAndSurveyTests
    {
        // Signs in as Ana, accepts the terms, skips the card set-up and waits for the home tiles.
        static Phone Home()
        {
            var phone = phoneNow = Phone.Start();
            phone.Type("email@", "ana.souza@tallemex.test").Type("sua senha", "ana123");
            Press(phone, "LOGIN")
                .WaitFor("Aceitar");
            Settle().Tap("Aceitar").WaitFor("Não quero trocar cartões");
            Settle().Tap("Não quero trocar cartões").WaitFor("VOTAÇÕES");
            Settle();
            return phone;
        }

        // Lets the app finish what the screen started (its loads run on the main thread).
        static Phone phoneNow;
        static Phone Settle()
        {
            Xamarin.Forms.Platform.Android.Headless.RunUntil(() => false, System.TimeSpan.FromSeconds(2));
            return phoneNow;
        }

        // The button with exactly this text (a tap on text alone may hit the page's title).
        static Phone Press(Phone phone, string text)
        {
            phone.Items.First(i => i.Kind == "button" && i.Text == text).Tap();
            return phone;
        }

        static Phone Awards(Phone phone) => phone.Tap("VOTAÇÕES").WaitFor("Prêmio Líder de TI");

        // The popup's button, once the popup is on the screen.
        static Phone Popup(Phone phone, string text, string button) =>
            phone.WaitFor(() => phone.Items.FirstOrDefault()?.Kind == "popup" && phone.Shows(text)).Tap(button).Pump();

        // The awards of the event are listed from the server.
        [Fact]
        public void ListsTheAwards()
        {
            using (var phone = Awards(Home()))
            {
                Assert.IsType<_TALLEMEX.View.PremiosVotacoesPage>(phone.Page);
                Assert.True(phone.Shows("Prêmio empresa destaque"));
            }
        }

        // A vote for a candidate is registered; a second vote for the same award gets the server's refusal.
        [Fact]
        public void VotesForACandidateOnceOnly()
        {
            using (var phone = Awards(Home()))
            {
                for (int vez = 0; vez < 2; vez++)
                {
                    phone.Tap("Prêmio Líder de TI").WaitFor("Selecionar 1 candidato").Tap("Bruno Lima").Tap("VOTAR");
                    Popup(phone, "Bruno Lima", "Sim");
                    Popup(phone, vez == 0 ? "Voto registrado com sucesso" : "Você já votou nesta categoria", "OK");
                    phone.WaitFor(() => phone.Page is _TALLEMEX.View.PremiosVotacoesPage);
                }
            }
        }

        // One company per category goes through; the same company cannot take two categories.
        [Fact]
        public void VotesForOneCompanyPerCategory()
        {
            using (var phone = Awards(Home()))
            {
                phone.Tap("Prêmio empresa destaque").WaitFor("Selecionar as categorias");
                var radios = phone.Items.Where(i => i.Kind == "radio").ToList();
                Assert.Equal(6, radios.Count); // three companies, two categories each
                radios[4].Tap(); // Nexo Segurança: destaque, changed below to Órbita Cloud
                radios[0].Tap(); // Órbita Cloud: destaque
                radios[3].Tap(); // Vértice Dados: inovação
                phone.Tap("VOTAR");
                Popup(phone, "Vértice Dados", "Sim");
                Popup(phone, "Voto registrado com sucesso", "OK");
                lock (phone.Store.Lock) Assert.DoesNotContain(phone.Store.Votos, v => v.Opcao == "303"); // the changed vote is not sent

                phone.Tap("Prêmio empresa destaque").WaitFor("Selecionar as categorias");
                phone.Items.Where(i => i.Kind == "radio").ElementAt(0).Tap(); // Órbita Cloud: destaque
                phone.Items.Where(i => i.Kind == "radio").ElementAt(1).Tap(); // Órbita Cloud: inovação, refused
                Popup(phone, "mesma empresa", "Ok");
                Assert.False(((RadioButton)phone.Items.Where(i => i.Kind == "radio").ElementAt(1).Target).IsChecked);
                phone.Items.Where(i => i.Kind == "radio").ElementAt(3).Tap(); // Vértice Dados: inovação
                phone.Tap("VOTAR");
                Popup(phone, "Vértice Dados", "Não"); // the refused pick kept Órbita Cloud's destaque vote
            }
        }

        // With three categories, one company in each goes through.
        [Fact]
        public void VotesForOneCompanyInEachOfThreeCategories()
        {
            using (var phone = Home())
            {
                lock (phone.Store.Lock) phone.Store.Seed["votacoes"]["dataPremiacaoEmpresaDestaque"]["concorrentes"][0]["votacaodestaqueshowcase"] = true;
                Awards(phone).Tap("Prêmio empresa destaque").WaitFor("Selecionar as categorias");
                var radios = phone.Items.Where(i => i.Kind == "radio").ToList();
                Assert.Equal(9, radios.Count); // three companies, three categories each
                radios[0].Tap(); // Órbita Cloud: destaque
                radios[4].Tap(); // Vértice Dados: inovação
                radios[8].Tap(); // Nexo Segurança: case
                phone.Tap("VOTAR");
                Popup(phone, "Nexo Segurança", "Sim");
                Popup(phone, "Voto registrado com sucesso", "OK");
                lock (phone.Store.Lock) Assert.Equal(3, phone.Store.Votos.Count);
            }
        }

        // The survey refuses to go blank, is sent with the written answer left empty, and then shows as answered.
        [Fact]
        public void AnswersTheSurvey()
        {
            using (var phone = Home())
            {
                phone.Tap("Avalie o evento").WaitFor("Como avalia o conteúdo");
                Assert.True(phone.Shows("1/4"));
                phone.Tap("forth.png").WaitFor("2/4").Tap("forth.png").WaitFor("3/4").Tap("forth.png").WaitFor("4/4").Tap("CONCLUIR");
                Popup(phone, "pesquisa em branco", "Ok");

                phone.Tap("back.png").Tap("back.png").Tap("back.png").WaitFor("1/4");
                phone.Items.First(i => i.Kind == "image*").Tap(); // the rating
                phone.WaitFor(() => phone.Items.First(i => i.Kind == "image*").Text == "radio_button.png"); // shown as chosen
                Assert.Single(phone.Items, i => i.Text == "radio_button.png");
                phone.Tap("forth.png").WaitFor("Palestras");
                phone.Items.First(i => i.Kind == "image*").Tap(); // Palestras
                phone.Tap("forth.png").WaitFor("Networking");
                phone.Items.First(i => i.Kind == "image*").Tap(); // Networking
                phone.Tap("forth.png").WaitFor("4/4").Tap("CONCLUIR");
                phone.WaitFor(() => phone.Page is _TALLEMEX.View.SatisfacaoEnviadaPage);

                phone.Back().WaitFor("Avalie o evento").Tap("Avalie o evento");
                phone.WaitFor(() => phone.Page is _TALLEMEX.View.SatisfacaoEnviadaPage);
            }
        }

        // A survey without questions is shown as unavailable.
        [Fact]
        public void SurveyWithoutQuestionsIsUnavailable()
        {
            using (var phone = Home())
            {
                phone.Store.Seed["pesquisa"]["perguntas"] = new System.Text.Json.Nodes.JsonArray();
                phone.Tap("Avalie o evento").WaitFor(() => phone.Page is _TALLEMEX.View.SatisfacaoIndisponivelPage);
            }
        }
    }
}
