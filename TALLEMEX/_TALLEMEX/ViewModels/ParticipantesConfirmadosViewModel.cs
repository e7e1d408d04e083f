/*
 * Keeps the list of confirmed participants for the current event and lets the user filter it by
 * name. LoadAsync reads the current event and login from the local backup, fetches participants
 * from the hub service, and uses the backed-up list when the hub returns none. It tidies each
 * entry and fills two collections: ParticipantesBackupSearch holds the full list and Participantes
 * is the one shown. Each search rebuilds Participantes from ParticipantesBackupSearch, so a search
 * only has data to work on after LoadAsync has filled it. Tapping a card opens the detail screen
 * with that participant and EventoAtual.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using Xamarin.Forms;
using _TALLEMEX.UI.Util;

namespace _TALLEMEX.ViewModels {
    public class ParticipantesConfirmadosViewModel : BaseViewModel {
        public System.Collections.ObjectModel.ObservableCollection<_TALLEMEX.Models.Participantes> Participantes { get; }
        public System.Collections.ObjectModel.ObservableCollection<_TALLEMEX.Models.Participantes> ParticipantesBackupSearch { get; }
        public System.Collections.ObjectModel.ObservableCollection<_TALLEMEX.Models.Participantes> ParticipantesFiltrados { get; }
        private int eventCode;
        private int user;
        private string list;
        private string Token;
        private string _searchText;
        private bool visibleText;
        private bool visibleSearch;
        public Eventos EventoAtual;
        /// <summary>
        /// Every change of the text reruns the search at once, so the shown list follows typing
        /// without a separate submit.
        /// </summary>
        public string SearchText {
            get => _searchText;
            set {
                SetProperty(ref _searchText, value);
                this.ExecuteSearchParticipantesCommand();
            }
        }

        public bool VisibleText {
            get => visibleText;
            set { SetProperty(ref visibleText, value); }
        }

        public bool VisibleSearch {
            get => visibleSearch;
            set { SetProperty(ref visibleSearch, value); }
        }

        public Command<_TALLEMEX.Models.Participantes> ShowParticipantesCommand { get; }
        public Command SearchParticipantesCommand { get; }
        public ICommand SelectedParticipantesCommand { get; private set; }

        public ParticipantesConfirmadosViewModel() {
            this.Participantes = new System.Collections.ObjectModel.ObservableCollection<Models.Participantes>();
            this.ParticipantesBackupSearch = new System.Collections.ObjectModel.ObservableCollection<Models.Participantes>();
            this.SearchParticipantesCommand = new Command(this.ExecuteSearchParticipantesCommand);
            this.EventoAtual = new Models.Eventos();
            // Opens the detail screen for the tapped participant with EventoAtual as it stands;
            // until LoadAsync replaces it, this is the blank event created above.
            this.SelectedParticipantesCommandUsersCard = new Command<Models.Participantes>(this.ExecuteShowCardParticipantesCommand);
        }

        async void ExecuteShowCardParticipantesCommand(Participantes participante) {
                 await this.PushAsync<ParticipantesDetailViewModel>(participante, this.EventoAtual);
       }

        public Command<Participantes> SelectedParticipantesCommandUsersCard { get; }

        /// <summary>
        /// Rebuilds Participantes from the unfiltered backup. A non-blank query keeps entries whose
        /// NomePessoa or NomeFantasia contains it, ignoring case, tested on both the raw and the
        /// accent-stripped name, sorted by NomePessoa. For example, the query 'ana' becomes 'ANA'
        /// and matches 'Mariana' as 'MARIANA'. A blank or whitespace-only query restores the whole
        /// list, also sorted.
        /// </summary>
        void ExecuteSearchParticipantesCommand() {

            //backup nos próprios participrantes para não perder
            if (!string.IsNullOrEmpty(SearchText?.Trim())) {
                var results = this.ParticipantesBackupSearch
                    .Where(c => c.NomeFantasia.RemoveAccents().ToUpper().Contains(SearchText.ToUpper())
                               || c.NomePessoa.RemoveAccents().ToUpper().Contains(SearchText.ToUpper())
                               || c.NomePessoa.ToUpper().Contains(SearchText.ToUpper())
                               || c.NomeFantasia.ToUpper().Contains(SearchText.ToUpper())).OrderBy(x => x.NomePessoa).ToList();
                this.Participantes.Clear();
                foreach (var item in results) {
                    this.Participantes.Add(item);
                }
                // When nothing matches, one placeholder entry is added that repeats the query, so
                // the list shows a 'not found' card instead of staying empty; its CodigoConvidado
                // is 0.
                if (Participantes.Count <= 0) {
                    Participantes naoencontrou = new Participantes() {
                        NomePessoa = "Nenhum participante encontrado.",
                        NomeFantasia = "Verifique o nome informado: " + SearchText,
                        Img = "CIO.png",
                        ImgTipoConvidado = "CIO.png",
                        ApelidoPessoa = "Nenhum participante",
                        CargoPessoa = "Brirenor",
                        TipoConvidado = "cxo",
                        CodigoConvidado = 0,
                        Participante = "Nenhum participante",
                        Cartaocor = "000000,FFFFFF"
                    };
                    Participantes.Add(naoencontrou);
                }
            }
            else {
                this.Participantes.Clear();
                foreach (var item in this.ParticipantesBackupSearch.OrderBy(x => x.NomePessoa)) {
                    this.Participantes.Add(item);
                }
            }
            OnPropertyChanged(nameof(Participantes));

        }

        public override async Task LoadAsync() {
            BackupService backup = new BackupService();
            var login = backup.ReadLastBackup<Login>();

            // Of the backed-up events, the last one flagged eventoatual becomes EventoAtual; if
            // none is flagged, the previous value stays.
            foreach (var item in backup.ReadLastBackup<Eventos>(true, string.Empty)) {
                if (item.eventoatual) {
                    this.EventoAtual = item;
                }
            }
            this.eventCode = EventoAtual.codigoevento;
            this.user = login.codigousuario;
            this.list = "";
            this.Token = login.Token;
            this.VisibleText = true;
            this.VisibleSearch = false;
            LoadingValues = true;
            // LoadingValues is true only while the hub request is awaited.
            var participantes = await this.HubService.GetParticipantesAsync();
            LoadingValues = false;

            this.Participantes.Clear();
            this.ParticipantesBackupSearch.Clear();

            // An empty result from the hub falls back to the last backed-up participant list.
            if (participantes.Count() <= 0) {
                participantes = backup.ReadLastBackup<Participantes>(true, string.Empty);
            }
            LoadingValues = false;

            this.Participantes.Clear();
            this.ParticipantesBackupSearch.Clear();

            foreach (var participante in participantes) {
                // Blank names become a single space, so the ToUpper and Contains calls here and in
                // the search never run on null.
                if (string.IsNullOrEmpty(participante.NomeFantasia)) {
                    participante.NomeFantasia = " ";
                }

                if (string.IsNullOrEmpty(participante.NomePessoa)) {
                    participante.NomePessoa = " ";
                }
                // 'executivo' guests get red and Pat.png. Every other type gets green and CIO.png,
                // because the image is picked from the color set just before.
                if (participante.TipoConvidado == "executivo") {
                    participante.ColorTpConvidado = Color.Red;
                }
                else {
                    participante.ColorTpConvidado = Color.Green;
                }

                if (participante.ColorTpConvidado != Color.Red) {
                    participante.ImgTipoConvidado = "CIO.png";
                }
                else {
                    participante.ImgTipoConvidado = "Pat.png";
                }

                // Entries whose NomeFantasia contains this fixed literal, in any case, go into
                // neither collection, so search can't find them either.
                if (!participante.NomeFantasia.ToUpper().Contains("BRIRENOR")) {
                    this.ParticipantesBackupSearch.Add(participante);
                    this.Participantes.Add(participante);
                }
            }

            OnPropertyChanged(nameof(Participantes));
            OnPropertyChanged(nameof(ParticipantesBackupSearch));

        }
    }
}
