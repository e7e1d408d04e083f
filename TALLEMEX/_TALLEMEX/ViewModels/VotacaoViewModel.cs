/*
 * Runs a vote over a fixed number of candidates. LoadConcorrentes maps each candidate's position
 * in concorrentes to a display label. ExecuteMessageConfirmCommand requires ListaVotos to hold
 * exactly quantidadeexigidavotos entries, asks for confirmation, maps the keys back to candidates
 * and sends them in one post.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI;
using _TALLEMEX.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class VotacaoViewModel : BaseViewModel
    {
        public Votacoes VotacaoSelecionada { get; set; }
        public ICommand ShowMessageConfirmCommand { get; }
        public ICommand FecharCommand { get; }

        /// <summary>
        /// Keys are positions in VotacaoSelecionada.concorrentes, which lets the chosen entries be
        /// turned back into candidates when voting.
        /// </summary>
        public Dictionary<int, string> ListaConcorrentes { get; set; }
        public Dictionary<int, string> ListaVotos { get; set; }
        public string MensagemVotos { get; set; }

        public VotacaoViewModel(Votacoes votacaoselecionada)
        {
            VotacaoSelecionada = votacaoselecionada;
            ShowMessageConfirmCommand = new Command(ExecuteMessageConfirmCommand);
            FecharCommand = new Command(Fechar);
            ListaVotos = new Dictionary<int, string>();
            MensagemVotos = "Selecionar " + VotacaoSelecionada.quantidadeexigidavotos.ToString() + " candidato(s).";
        }

        public void LoadConcorrentes()
        {
            ListaConcorrentes = new Dictionary<int, string>();

            foreach (Concorrente concorrente in VotacaoSelecionada.concorrentes)
            {
                if (!string.IsNullOrEmpty(concorrente.nomepessoa))
                {
                    // The label is the person's name, or else the title, or else the company name;
                    // candidates with none of these are left out. For example, a first entry with
                    // only nomepessoa and a second with only titulomateria give {0: nomepessoa, 1:
                    // titulomateria}.
                    ListaConcorrentes.Add(VotacaoSelecionada.concorrentes.IndexOf(concorrente), concorrente.nomepessoa);
                }
                else if (!string.IsNullOrEmpty(concorrente.titulomateria))
                {
                    ListaConcorrentes.Add(VotacaoSelecionada.concorrentes.IndexOf(concorrente), concorrente.titulomateria);
                }
                else if (!string.IsNullOrEmpty(concorrente.nomeempresa))
                {
                    ListaConcorrentes.Add(VotacaoSelecionada.concorrentes.IndexOf(concorrente), concorrente.nomeempresa);
                }
            }

            OnPropertyChanged("ListaConcorrentes");
        }

        public override async Task LoadAsync()
        {
            LoadConcorrentes();

            var Evento = HubService.EventoAtual();

            EventColor = Evento.cortitulos;
            OnPropertyChanged("EventColor");
        }
        private async void ExecuteMessageConfirmCommand()
        {
            if (!LoadingValues)
            {
                LoadingValues = true;
                // The count must match exactly; any other number shows the same "select N" message
                // as MensagemVotos.
                if (this.ListaVotos.Count == VotacaoSelecionada.quantidadeexigidavotos)
                {
                    ControlConnect ControlConnection = new ControlConnect();

                    if (await ControlConnection.VerifyConnect())
                    {

                        var s = string.Join("\n", ListaVotos.Values);

                        if (await DisplayAlertApp("Aviso", "Tem certeza que deseja votar em:\n\n" + s, "Sim", "Não"))
                        {
                            // All votes go in a single post; the reply is shown before the modal
                            // closes.
                            List<Concorrente> votos = this.ListaVotos.Keys.Select(item => VotacaoSelecionada.concorrentes[item]).ToList();
                            VotacaoRestReturn votescasting = await HubService.PostVotacaoAsync(VotacaoSelecionada.codigopremiacao, votos);
                            await DisplayAlertApp("Aviso", votescasting.message, "OK");
                            await Navigation.PopModalAsync();
                        }
                    }
                    else
                    {
                        await DisplayAlertApp("Aviso", "Verifique sua conexão com a internet, não é possivel votar no modo off-line.", "Ok");
                    }
                }
                else
                {
                    await DisplayAlertApp("Aviso", "Favor selecionar " + VotacaoSelecionada.quantidadeexigidavotos.ToString() + " candidato(s).", "OK");
                }

                LoadingValues = false;
            }
        }

        /// <summary>
        /// PopModalAsync is not awaited, so the command returns before the modal closes.
        /// </summary>
        private void Fechar()
        {
            Navigation.PopModalAsync();
        }

    }
}
