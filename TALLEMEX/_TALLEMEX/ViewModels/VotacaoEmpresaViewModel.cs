/*
 * Runs a company vote in which each company carries category flags. LoadConcorrentes keeps the
 * competitors with a company name, gives each the first competitor's category flags, and turns on
 * up to three radio columns from those flags. ExecuteMessageConfirmCommand reads the selections in
 * ListaVotos and requires one selection group for each true flag. After the user confirms, it
 * posts each vote separately, closes the modal and shows the joined replies.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI;
using _TALLEMEX.UI.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    class VotacaoEmpresaViewModel : BaseViewModel
    {

		private bool isRadio1;
		public bool IsRadio1
        {
			get => isRadio1;
			set
			{
				SetProperty(ref isRadio1, value, "IsRadio1");
			}
		}

		private string isRadio1Text;
		public string IsRadio1Text
		{
			get => isRadio1Text;
			set
			{
				SetProperty(ref isRadio1Text, value, "IsRadio1Text");
			}
		}

		private bool isRadio2;
		public bool IsRadio2
        {
			get => isRadio2;
			set
			{
				SetProperty(ref isRadio2, value, "IsRadio2");
			}
		}

		private string isRadio2Text;
		public string IsRadio2Text
		{
			get => isRadio2Text;
			set
			{
				SetProperty(ref isRadio2Text, value, "IsRadio2Text");
			}
		}

		private bool isRadio3;
		public bool IsRadio3
        {
			get => isRadio3;
			set
			{
				SetProperty(ref isRadio3, value, "IsRadio3");
			}
		}

		private string isRadio3Text;
		public string IsRadio3Text
		{
			get => isRadio3Text;
			set
			{
				SetProperty(ref isRadio3Text, value, "IsRadio3Text");
			}
		}




        /// <summary>
        /// Grid column values for the three radio options, stored as strings; each defaults to "0"
        /// and is set to "0", "1" or "2" when its option is enabled.
        /// </summary>
        private string isColumnRadio1 = "0";

		public string IsColumnRadio1
		{
			get => isColumnRadio1;
			set
			{
				SetProperty(ref isColumnRadio1, value, "IsColumnRadio1");
			}
		}

		private string isColumnRadio2 = "0";

		public string IsColumnRadio2
		{
			get => isColumnRadio2;
			set
			{
				SetProperty(ref isColumnRadio2, value, "IsColumnRadio2");
			}
		}
		private string isColumnRadio3 = "0";

		public string IsColumnRadio3
		{
			get => isColumnRadio3;
			set
			{
				SetProperty(ref isColumnRadio3, value, "IsColumnRadio3");
			}
		}


		public Votacoes VotacaoSelecionada { get; set; }
		public ICommand ShowMessageConfirmCommand { get; }

		public ICommand FecharCommand { get; }

		public ObservableCollection<Concorrente> ListaConcorrentes { get; }

		public ObservableCollection<Concorrente> ListaVotos { get; }
		public string MensagemVotos { get; set; }

		public VotacaoEmpresaViewModel(Votacoes votacaoselecionada)
		{
			VotacaoSelecionada = votacaoselecionada;
			ShowMessageConfirmCommand = new Command(ExecuteMessageConfirmCommand);
			FecharCommand = new Command(Fechar);
			MensagemVotos = "Selecionar " + VotacaoSelecionada.quantidadeexigidavotos.ToString() + " candidato(s).";
			ListaConcorrentes = new ObservableCollection<Concorrente>();
			ListaVotos = new ObservableCollection<Concorrente>();
		}

		public void LoadConcorrentes()
		{
			ListaConcorrentes.Clear();
			foreach (var item in VotacaoSelecionada.concorrentes)
			{
				if (!string.IsNullOrEmpty(item.nomeempresa))
				{
					// Null flags become false, but the next block overwrites them anyway with the
					// first competitor's flags. That competitor comes from the full list, even one
					// with no company name, so every listed company ends up with identical flags.
					item.votacaoempresadestaque = item.votacaoempresadestaque == null ? false : item.votacaoempresadestaque;
					item.votacaodestaqueinovacao = item.votacaodestaqueinovacao == null ? false : item.votacaodestaqueinovacao;
					item.votacaodestaqueshowcase = item.votacaodestaqueshowcase == null ? false : item.votacaodestaqueshowcase;
					item.votacaonotabileinovacao = item.votacaonotabileinovacao == null ? false : item.votacaonotabileinovacao;
					item.votacaonotabilenetworking = item.votacaonotabilenetworking == null ? false : item.votacaonotabilenetworking;
					item.votacaonotabileshowcase = item.votacaonotabileshowcase == null ? false : item.votacaonotabileshowcase;

					item.votacaoempresadestaque = VotacaoSelecionada.concorrentes.FirstOrDefault().votacaoempresadestaque;
					item.votacaodestaqueinovacao = VotacaoSelecionada.concorrentes.FirstOrDefault().votacaodestaqueinovacao;
					item.votacaodestaqueshowcase = VotacaoSelecionada.concorrentes.FirstOrDefault().votacaodestaqueshowcase;
					item.votacaonotabileinovacao = VotacaoSelecionada.concorrentes.FirstOrDefault().votacaonotabileinovacao;
					item.votacaonotabilenetworking = VotacaoSelecionada.concorrentes.FirstOrDefault().votacaonotabilenetworking;
					item.votacaonotabileshowcase = VotacaoSelecionada.concorrentes.FirstOrDefault().votacaonotabileshowcase;

					ListaConcorrentes.Add(item);
				}
			}

			// The first listed competitor drives the options. The innovation flags enable option 1
			// in column 0, the showcase flags enable option 2 in column 1, and networking or
			// highlight enables option 3 in column 2.
			if (ListaConcorrentes.FirstOrDefault().votacaodestaqueinovacao == true || ListaConcorrentes.FirstOrDefault().votacaonotabileinovacao == true)
			{
				IsRadio1 = true;
				IsRadio1Text = "Inovação";
				IsColumnRadio1 = "0";
			}

			if (ListaConcorrentes.FirstOrDefault().votacaodestaqueshowcase == true || ListaConcorrentes.FirstOrDefault().votacaonotabileshowcase == true)
			{
				IsRadio2 = true;
				IsRadio2Text = "Case";
				IsColumnRadio2 = "1";
			}

			if (ListaConcorrentes.FirstOrDefault().votacaonotabilenetworking == true || ListaConcorrentes.FirstOrDefault().votacaoempresadestaque == true)
			{
				IsRadio3 = true;
				IsColumnRadio3 = "2";
                if (ListaConcorrentes.FirstOrDefault().votacaonotabilenetworking == true)
                {
					IsRadio3Text = "Networking";
				}
                // When both networking and highlight are true, this check runs last, so the label
                // is "Destaque".
                if (ListaConcorrentes.FirstOrDefault().votacaoempresadestaque == true)
				{
					IsRadio3Text = "Destaque";
				}
			}

			OnPropertyChanged("ListaConcorrentes");
		}

		public override async Task LoadAsync()
		{
			// Runs synchronously; then the screen color is taken from the current event's
			// cortitulos.
			LoadConcorrentes();

			var Evento = HubService.EventoAtual();

			EventColor = Evento.cortitulos;
			OnPropertyChanged("EventColor");
		}
		private async void ExecuteMessageConfirmCommand()
		{
			// LoadingValues blocks a second tap while a vote is in progress.
			if (!LoadingValues)
			{
				LoadingValues = true;

				// Compares the number of distinct GroupName values with the number of true flags,
				// not the number of votes. For example, with two true flags, votes in groups A, A
				// and B give two groups and pass.
				var EmpresasCount = ListaVotos.GroupBy(x=>x.GroupName).ToList();
				var concorrente = ListaConcorrentes.First();
				var EmpresasRows = new[] { concorrente.votacaoempresadestaque, concorrente.votacaodestaqueinovacao, concorrente.votacaodestaqueshowcase, concorrente.votacaonotabileinovacao, concorrente.votacaonotabilenetworking, concorrente.votacaonotabileshowcase }.Where(x => x).ToList();

				if(EmpresasCount.Count() == EmpresasRows.Count())
				{
					var ControlConnection = new ControlConnect();

					if (await ControlConnection.VerifyConnect())
					{
						var s = string.Join("\n", ListaVotos.Select(x => x.nomeempresa));

						if (await DisplayAlertApp("Aviso", "Tem certeza que deseja votar em:\n\n" + s, "Sim", "Não"))
						{
							var votescasting = string.Empty;

							foreach (var item in ListaVotos)
							{
								// Each vote is sent as its own one-item post, and the reply
								// messages are joined with newlines.
								var voteselect = await HubService.PostVotacaoAsync(VotacaoSelecionada.codigopremiacao, new List<Concorrente> { item });
								votescasting = string.IsNullOrEmpty(votescasting) ? voteselect.message : votescasting + "\n" + voteselect.message;
							}

							// The modal closes before the combined result is shown.
							await Navigation.PopModalAsync();
							await DisplayAlertApp("Aviso", votescasting, "OK");
						}
					}
					else
					{
						await DisplayAlertApp("Aviso", "Verifique sua conexão com a internet, não é possivel votar no modo off-line.", "Ok");
					}
				}
				else
				{
					await DisplayAlertApp("Aviso", "Favor selecionar 1 empresa por categoria.", "OK");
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
