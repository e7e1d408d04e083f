/*
 * The event's satisfaction survey: one question a page, the answers kept on the items
 * (Resposta "X" for a chosen option, the text for a written answer) and posted together.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class SatisfacaoViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds one group per question, in the same order as SatisfacaoHub.perguntas;
        /// EnviarPesquisa pairs the two lists by index, so that order must not change.
        /// </summary>
        List<ListViewGroupPerguntas> perguntas = new List<ListViewGroupPerguntas>();

        public ObservableCollection<ListViewGroupPerguntas> ListaPerguntas { get; set; } = new ObservableCollection<ListViewGroupPerguntas>();

        SatisfacaoModel satisfacaoHub;
        public SatisfacaoModel SatisfacaoHub
        {
            get => satisfacaoHub;
            set => SetProperty(ref satisfacaoHub, value);
        }

        int paginaAtual = 1;
        public int PaginaAtual
        {
            get => paginaAtual;
            set => SetProperty(ref paginaAtual, value);
        }

        string paginaTexto;
        public string PaginaTexto
        {
            get => paginaTexto;
            set => SetProperty(ref paginaTexto, value);
        }

        bool proximo;
        public bool Proximo
        {
            get => proximo;
            set => SetProperty(ref proximo, value);
        }

        public ICommand PreviousPageCommand { get; }
        public ICommand NextPageCommand { get; }
        public ICommand EnviarPesquisaCommand { get; }
        public ICommand ClickAlternativa { get; }
        public ICommand CheckBoxCommand { get; }

        public SatisfacaoViewModel()
        {
            // MostrarPagina ignores pages out of range, so Previous on page 1 and Next on the last
            // page do nothing.
            PreviousPageCommand = new Command(() => MostrarPagina(PaginaAtual - 1));
            NextPageCommand = new Command(() => MostrarPagina(PaginaAtual + 1));
            EnviarPesquisaCommand = new Command(async () => await EnviarPesquisa());
            // A single choice: the tapped item gets "X" and every other item of its group is
            // cleared. The page is then rebuilt so the bound views show the change.
            ClickAlternativa = new Command<Itens>(item =>
            {
                foreach (var outro in perguntas.First(g => g.Contains(item)))
                    outro.Resposta = outro == item ? "X" : null;
                MostrarPagina(PaginaAtual);
            });
            CheckBoxCommand = new Command<Itens>(item =>
            {
                // A multiple choice: a tap toggles only this item between "X" and null, and the
                // other items keep their answers.
                item.Resposta = item.Resposta == "X" ? null : "X";
                MostrarPagina(PaginaAtual);
            });
        }

        public override async Task LoadAsync()
        {
            // A survey that has already been answered goes straight to the sent screen, and no
            // questions are loaded.
            if (await HubService.GetPesquisaRespondida())
            {
                await PushAsync<SatisfacaoEnviadaViewModel>();
                return;
            }

            SatisfacaoHub = await HubService.GetSatisfacaoAsync();
            if (SatisfacaoHub.perguntas == null || SatisfacaoHub.perguntas.Count == 0)
            {
                await PushAsync<SatisfacaoIndisponivelViewModel>();
                return;
            }

            // A question with no items gets one blank item to hold its written text. Each item is
            // also given its question's type and title.
            perguntas = SatisfacaoHub.perguntas.Select(p => new ListViewGroupPerguntas(p.tipopergunta, p.titulopergunta,
                (p.itens.Count > 0 ? p.itens : new List<Itens> { new Itens() }).Select(i =>
                {
                    i.tipopergunta = p.tipopergunta;
                    i.TituloPergunta = p.titulopergunta;
                    return i;
                }))).ToList();
            MostrarPagina(1);
        }

        void MostrarPagina(int pagina)
        {
            // Pages are counted from 1. With 3 questions, a request for page 0 or page 4 leaves
            // every property as it was.
            if (pagina < 1 || pagina > perguntas.Count)
                return;
            PaginaAtual = pagina;
            // On page 2 of 3 this gives "2/3" and Proximo is true; on page 3 Proximo is false.
            PaginaTexto = $"{pagina}/{perguntas.Count}";
            Proximo = pagina < perguntas.Count;
            var grupo = perguntas[pagina - 1];
            // The one group shown wraps the same item objects, so answers set on the page stay in
            // perguntas. The collection is replaced, not changed, so the change is raised by hand.
            ListaPerguntas = new ObservableCollection<ListViewGroupPerguntas>
            {
                new ListViewGroupPerguntas(grupo.TipoPergunta, grupo.TituloPergunta, grupo)
            };
            OnPropertyChanged(nameof(ListaPerguntas));
        }

        async Task EnviarPesquisa()
        {
            var respostas = new Dictionary<string, string>
            {
                { "codigopesquisa", SatisfacaoHub.codigopesquisa.ToString() },
                { "codigoevento", EventoAtual.codigoevento.ToString() }
            };
            for (int i = 0; i < perguntas.Count; i++)
            {
                // Question i is paired with group i, the group built from it in LoadAsync.
                var pergunta = SatisfacaoHub.perguntas[i];
                // A group that has an item with codigoitem 0 is a written answer and sends its
                // first item's text. Otherwise the codes of the marked items are joined: with
                // items 5 and 7 marked, this gives "5,7".
                var resposta = perguntas[i].Any(item => item.codigoitem == 0)
                    ? perguntas[i].First().Resposta
                    : string.Join(",", perguntas[i].Where(item => item.Resposta == "X").Select(item => item.codigoitem));
                // Unanswered questions are left out of the post. An answered question with
                // codigopergunta 12 is sent under "pergunta12".
                if (!string.IsNullOrWhiteSpace(resposta))
                    respostas.Add("pergunta" + pergunta.codigopergunta, resposta);
            }

            var result = await HubService.PostSatisfacaoAsync(respostas);
            // Success is recognised only by the word "sucesso" appearing anywhere in the response
            // text.
            if (result.Contains("sucesso"))
            {
                await PushAsync<SatisfacaoEnviadaViewModel>();
                return;
            }
            // A response that starts with "{" is parsed as JSON and its message field is shown;
            // any other response is shown as it is.
            await DisplayAlertApp("Aviso", result.StartsWith("{") ? (string)JObject.Parse(result)["message"] : result, "Ok");
        }
    }
}
