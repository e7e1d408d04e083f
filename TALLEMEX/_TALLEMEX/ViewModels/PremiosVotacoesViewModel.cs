/*
 * Builds the list of award votes shown to the user and routes a tapped vote to the right page.
 * LoadAsync takes the votes from HubService, or from the last backup when the server returns none.
 * For two event codes it adds a survey entry and drops the CXO award-date entries. It also swaps
 * images for Spanish, and removes 'Gov' titles for one company value. A tap opens the survey for
 * that entry or a voting page for phase 2, and otherwise shows when voting opens and reloads the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class PremiosVotacoesViewModel : BaseViewModel
    {
        public ObservableCollection<Votacoes> VotacoesLista { get; set; }

        public ICommand ShowDetailVotacaoActivitiesCommand { get; }

        /// <summary>
        /// The show-detail command acts on this item, so it has to be set before the command runs.
        /// </summary>
        public Votacoes VotacaoSelecionada { get; set; }

        bool isVisibleTextoInformativo;
        public bool IsVisibleTextoTextoInformativo
        {
            get => isVisibleTextoInformativo;
            set => SetProperty(ref isVisibleTextoInformativo, value);
        }
        public PremiosVotacoesViewModel()
        {
            VotacoesLista = new ObservableCollection<Votacoes>();
            ShowDetailVotacaoActivitiesCommand = new Command(ExecuteDetailVotacaoActivitiesCommand);
        }

        public override async Task LoadAsync()
        {
            var PremiosVotacoes = await HubService.GetPremiosVotacoesAsync();
            // An empty server result falls back to the stored PremiosVotacoes backup.
            if (PremiosVotacoes.VotacoesLista.Count == 0)
            {
                PremiosVotacoes = serviceBackup.ReadLastBackup<_TALLEMEX.Models.PremiosVotacoes>();
            }
            // Only the dictionary values are listed; the keys are used below to pick entries to
            // remove.
            VotacoesLista = new ObservableCollection<Votacoes>(PremiosVotacoes.VotacoesLista.Values);
            // For these two event codes a survey tile with marker code 999 is appended, which the
            // detail command recognises. Entries whose key contains 'dataPremiacaoCxo' are then
            // removed from the list.
            if (EventoAtual.codigoevento == 586 || EventoAtual.codigoevento == 420)
            {
                VotacoesLista.Add(new Votacoes
                {
                    imagem = "CIO_destaque_segmentos.png",
                    datainicio = EventoAtual.DataInicio.ToString(),
                    datatermino = EventoAtual.DataTermino.ToString(),
                    codigopremiacao = 999
                });

                var removerLista = PremiosVotacoes.VotacoesLista.Where(x => x.Key.Contains("dataPremiacaoCxo"));
                if (removerLista != null)
                {
                    foreach (var item in removerLista)
                    {
                        VotacoesLista.Remove(item.Value);
                    }
                }
            }

            // Runs over the dictionary values, not VotacoesLista, so the appended survey tile is
            // not part of this rename.
            foreach (Votacoes item in PremiosVotacoes.VotacoesLista.Values)
            {
                if (item.imagem.ToUpper().Contains("CIO_DESTAQUE"))
                {
                    item.imagem = "PT_Destaque.png";
                }
            }

            if (VotacoesLista.Count == 0)
            {
                IsVisibleTextoTextoInformativo = true;
            }
            else
            {
               // The language test is a substring check on the selected code, so any code
               // containing 'es' gets the Spanish images. The three checks then run in order
               // against each item's current image.
               var languageSelectionApp = serviceBackup.ReadLastBackup<LanguageSelecionApp>(true)?.FirstOrDefault(x => x.IsSelected);
                if (languageSelectionApp != null && 
                    languageSelectionApp.LanguageSelected.Contains("es"))
                {
                    foreach (Votacoes img in VotacoesLista)
                    {
                        if (img.imagem.ToUpper().Contains("CIO")) { img.imagem = "ESP_CIO_destacado.png"; }
                        if (img.imagem.ToUpper().Contains("EMPRESA")) { img.imagem = "ESP_Empresa_Destacada.png"; }
                        if (img.imagem.ToUpper().Contains("CASE")) { img.imagem = "ESP_Caso_de_Exito.png"; }
                    }
                }
                
                IsVisibleTextoTextoInformativo = false;
            }

            
            // The stored user is used unless it is missing or has no positive company value, in
            // which case the server is asked.
            var user = serviceBackup.ReadLastBackup<AppUserModel>();
            if (user == null || user.administracaoempresa <= 0)
            {
                user = await HubService.GetParticipantesUsuarioAsync();
            }

            if (user.CodigoUsuario > 0 && VotacoesLista?.Count() > 0)
            {

                // Iterating over a copy lets items be removed from VotacoesLista inside the loop.
                var votacoes = new List<Votacoes>(VotacoesLista);
                foreach (var item in votacoes)
                {
                    if (user.administracaoempresa == 47 && item.titulo != null && item.titulo.Contains("Gov"))
                    {
                        VotacoesLista.Remove(item);
                    }
                }
            }

            // VotacoesLista was replaced through an auto-property, so the binding is notified
            // explicitly.
            OnPropertyChanged(nameof(VotacoesLista));
        }

        async void ExecuteDetailVotacaoActivitiesCommand()
        {
            // Code 999 marks the survey tile added in LoadAsync. The survey link carries the
            // user's badge name and company, each URI-escaped with null treated as empty, plus the
            // user code.
            if (VotacaoSelecionada.codigopremiacao == 999)
            {
                var userdetails = serviceBackup.ReadLastBackup<DadosPessoais>();
                GetMaster();
                await this.PushAsyncModal<TransparenciaViewModel>(new object[] { "https://pt.surveymonkey.com/r/TL25CQJ?name=" + Uri.EscapeDataString(userdetails.nomecracha ?? string.Empty) + "&comp=" + Uri.EscapeDataString(userdetails.empresausuario ?? string.Empty) + "&cod=" + userdetails.codigousuario.ToString() , true});
            }
            else
            {
              if (VotacaoSelecionada.fase == 2)
                {
                    // Titles containing 'empresa' in any case open the company voting page, other
                    // phase 2 votes the general one.
                    if (VotacaoSelecionada.titulo.ToLower().Contains("empresa"))
                    {
                        await this.PushAsyncModal<VotacaoEmpresaViewModel>(new object[] { VotacaoSelecionada});
                    }
                    else
                    {
                        await this.PushAsyncModal<VotacaoViewModel>(new object[] { VotacaoSelecionada});
                    }
                }
                else
                {
                    string message = string.Empty;
                    // A start date in 'yyyy-MM-dd HH:mm:ss' form is shown as day/month/year and
                    // hour:minute; anything that does not parse, null included, is reported as a
                    // closed vote.
                    if (DateTime.TryParseExact(VotacaoSelecionada.datainicio, "yyyy-MM-dd HH:mm:ss",
                        System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime startTime))
                    {
                        message = TranslateString.TranslateText("Esta votação será liberada no dia ") + startTime.ToString("dd/MM/yyyy") + " às " + startTime.ToString("HH:mm") + ".";
                    }
                    else
                    {
                        message = TranslateString.TranslateText("Votação encerrada.");
                    }
                    await DisplayAlertApp("Aviso", message, "Ok");                   
                    // After the alert the list is reloaded with the busy flag set.
                    LoadingValues = true;
                    await LoadAsync();
                    LoadingValues = false;
                }
            }
        }
    }
}
