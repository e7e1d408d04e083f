/*
 * Backs an event's participant list. LoadAsync takes participants from HubService, or from the
 * last local backup when the server returns none, tags each with an icon and colour, and stores
 * them in ParticipantesBackup. A copy of that list in ParticipantesBackupSearch is what the search
 * reads. Each change of SearchText or SelectedFilter re-runs the search, which rebuilds
 * Participantes and adds a placeholder row when nothing matches. Tapping a row opens a detail page
 * for checked-in participants, and the export command writes the loaded list to an .xlsx file and
 * shares it once storage permission is granted.
 */
using _TALLEMEX.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class ParticipantesViewModel : BaseViewModel
    {

        /// <summary>
        /// Bound list. Its setter raises no change notification, so code that replaces it calls
        /// OnPropertyChanged itself.
        /// </summary>
        ObservableCollection<Participantes> participantes;
        public ObservableCollection<Participantes> Participantes
        {
            get { return participantes; }
            set { participantes = value; }
        }

        /// <summary>
        /// Source the search reads. After loading, it is replaced only when the loaded sequence
        /// differs from it, and that replacement is what triggers a new search.
        /// </summary>
        ObservableCollection<Participantes> participantesBackupSearch;

        public ObservableCollection<Participantes> ParticipantesBackupSearch
        {
            get { return participantesBackupSearch; }
            set { participantesBackupSearch = value; }
        }

        /// <summary>
        /// Complete list from the latest load, refilled by LoadAsync and exported whatever the
        /// current search or filter.
        /// </summary>
        ObservableCollection<Participantes> participantesBackup;
        public ObservableCollection<Participantes> ParticipantesBackup
        {
            get { return participantesBackup; }
            set { participantesBackup = value; }
        }

        public ObservableCollection<string> FilterOptions { get; }
        /// <summary>
        /// Maps each translated filter label shown to the user to the TipoConvidado value it
        /// matches; the search looks up the selected label here.
        /// </summary>
        public Dictionary<string, string> Filtros { get; }

        public string _selectedFilter = "Todos";

        public string SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                // The search runs on every assignment, even when SetProperty finds the value
                // unchanged.
                SetProperty(ref _selectedFilter, value);
                ExecuteSearchParticipantesCommand();
            }
        }

        private string _searchText = string.Empty;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                SetProperty(ref _searchText, value);
                ExecuteSearchParticipantesCommand();
            }
        }

        #region Propriedades

        public ICommand SelectedParticipantesCommand { get; private set; }
        public ICommand SelectedParticipantesCommandUsersCard { get; }
        #endregion

        public ParticipantesViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
            Participantes = new ObservableCollection<Participantes>();
            ParticipantesBackupSearch = new ObservableCollection<Participantes>();
            ParticipantesBackup = new ObservableCollection<Participantes>();

            SelectedParticipantesCommandUsersCard = new Command<Participantes>(ExecuteShowCardParticipantesCommand);

            _selectedFilter = TranslateString.TranslateText("Todos");

            Filtros = new Dictionary<string, string>
             {
                 { TranslateString.TranslateText("Todos"), "todos" },
                 { TranslateString.TranslateText("Executivos convidados"), "cxo" },
                 { TranslateString.TranslateText("Executivos de empresas parceiras"), "executivo" }
             };
            FilterOptions = new ObservableCollection<string>();
            foreach (var label in Filtros.Keys)
            {
                FilterOptions.Add(label);
            }
        }

        /// <summary>
        /// Ignores taps when the current user code is not positive or the row is the empty-result
        /// placeholder, and warns when the participant has not checked in. Otherwise it pushes the
        /// detail page with the participant and the event.
        /// </summary>
        async void ExecuteShowCardParticipantesCommand(Participantes participante)
        {
            if (EventoAtual.codigousuario <= 0)
                return;
            // Matches the NomePessoa given to the placeholder row built by the search.
            if (participante.NomePessoa == "Nenhum participante encontrado.")
                return;
            if (!participante.CheckIn)
            {
                await DisplayAlertApp(TranslateString.TranslateText("Aviso"),
                    $"{participante.NomePessoa} {TranslateString.TranslateText("ainda não chegou no evento, verifique mais tarde.")}", "OK");
                return;
            }

            if (participante != null)
                await this.PushAsync<ParticipantesDetailViewModel>(new object[] { participante, EventoAtual });

        }

        void ExecuteSearchParticipantesCommand()
        {
            var translateAll = TranslateString.TranslateText("Todos");
            var query = ParticipantesBackupSearch.Where(c =>
                    (UI.Util.UtilsStrings.RemoveAccents(c.NomeFantasia).ToUpper().Contains(UI.Util.UtilsStrings.RemoveAccents(SearchText).ToUpper()) || string.IsNullOrEmpty(SearchText))
                                      && (c.TipoConvidado == Filtros[SelectedFilter] || SelectedFilter == translateAll)
                    || (UI.Util.UtilsStrings.RemoveAccents(c.NomePessoa).ToUpper().Contains(UI.Util.UtilsStrings.RemoveAccents(SearchText).ToUpper()) || string.IsNullOrEmpty(SearchText))
                                      && (c.TipoConvidado == Filtros[SelectedFilter] || SelectedFilter == translateAll)
          );

            // A new collection replaces the old one instead of being edited in place.
            Participantes = new ObservableCollection<Participantes>(query);

            // When nothing matches, a single placeholder row carrying the search text is shown
            // instead of an empty list.
            if (Participantes.Count == 0)
            {
                var participante = new Participantes
                {
                    NomePessoa = "Nenhum participante encontrado.",
                    NomeFantasia = $"Verifique o nome informado: {SearchText}",
                    Img = "CIO.png",
                    ImgTipoConvidado = "CIO.png",
                    ApelidoPessoa = "Nenhum participante",
                    CargoPessoa = "Brirenor",
                    TipoConvidado = "cxo",
                    CodigoConvidado = 0,
                    Participante = "Nenhum participante",
                    Cartaocor = "000000,FFFFFF"
                };
                Participantes.Add(participante);
            }
            OnPropertyChanged(nameof(Participantes));
        }

        #region ExportarCSV
        /// <summary>
        /// A new Command instance is created each time the property is read.
        /// </summary>
        public ICommand ExportGuestsCommand => new Command(async () => await GuestsExportCommand());

        async Task GuestsExportCommand()
        {
            // LoadingValues works as a busy flag, so a second tap while an export runs does
            // nothing.
            if (LoadingValues == false)
            {
                LoadingValues = true;
                try
                {
                    // Checks, then requests once if not granted. If still denied, the user is
                    // asked, and choosing 'Permitir' requests again; a further denial opens the
                    // app settings.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                    }
                    if (status != PermissionStatus.Granted)
                    {
                        if (await DisplayAlertApp("Aviso", "Este aplicativo precisa de permissão para acessar sua pasta de downloads, entre nas configurações do aplicativo e habilite permissão para uso da memoria.", "Permitir", "Voltar"))
                        {
                            status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                            if (status != PermissionStatus.Granted)
                            {
                                LoadingValues = false;
                                CrossPermissions.Current.OpenAppSettings();
                            }
                        }
                    }
                    if (status == PermissionStatus.Granted)
                    {
                        // Spaces in the event name become underscores, so an event named 'Tech
                        // Day' gives 'Participantes_Tech_Day.xlsx', with the prefix translated.
                        var filePath = serviceBackup.SaveExcelFileGuests(ParticipantesBackup, $"{TranslateString.TranslateText("Participantes")}_{EventoAtual.nomeevento.Replace(" ", "_")}.xlsx");
                        ExperimentalFeatures.Enable(ExperimentalFeatures.ShareFileRequest);
                        await Share.RequestAsync(new ShareFileRequest
                        {
                            File = new ShareFile(filePath)
                        });
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        // A status of Unknown ends without this message.
                        await DisplayAlertApp("Aviso", "Permissão negada. Não é possível continuar.", "OK");
                    }
                }
                catch (Exception)
                {
                    await DisplayAlertApp("Aviso", "Não foi possível exportar a lista de participantes.", "OK");
                }
                // Cleared after success or failure so the command can run again.
                LoadingValues = false;
            }
        }
        #endregion

        public override async Task LoadAsync()
        {
            try
            {
                IEnumerable<Participantes> data;
                // An empty server result falls back to the last stored backup.
                data = await HubService.GetParticipantesAsync();
                if (data.Count() == 0)
                    data = serviceBackup.ReadLastBackup<Participantes>(true, string.Empty);
                // Cleared and refilled in place, so the same collection instance is kept across
                // loads.
                ParticipantesBackup.Clear();
                foreach (var participante in data)
                {
                    // Types other than 'executivo' get the green CIO icon and executives the red
                    // one; type code 1732 then overrides either with the CIO icon in green-yellow.
                    if (participante.TipoConvidado != "executivo")
                    {
                        participante.ImgTipoConvidado = "CIO.png";
                        participante.ColorTpConvidado = Color.Green;
                    }
                    else
                    {
                        participante.ImgTipoConvidado = "Pat.png";
                        participante.ColorTpConvidado = Color.Red;
                    }
                    if (participante.tipoconvidadocodigo == 1732)
                    {
                        participante.ImgTipoConvidado = "CIO.png";
                        participante.ColorTpConvidado = Color.GreenYellow;
                    }

                    // Null names become empty strings so the search always has a string to strip
                    // accents from and compare.
                    if (string.IsNullOrEmpty(participante.NomeFantasia))
                    {
                        participante.NomeFantasia = string.Empty;
                    }

                    if (string.IsNullOrEmpty(participante.NomePessoa))
                    {
                        participante.NomePessoa = string.Empty;
                    }

                    if (EventoAtual.nomeevento.Contains("ANNUAL"))
                    {
                        ParticipantesBackup.Add(participante);
                    }
                    else
                    {
                        ParticipantesBackup.Add(participante);
                    }

                }

                // Compared with SequenceEqual's default equality; when the loaded list matches the
                // current search copy, neither that copy nor the visible list is rebuilt.
                if (!ParticipantesBackup.SequenceEqual(ParticipantesBackupSearch))
                {
                    ParticipantesBackupSearch = new ObservableCollection<Participantes>(ParticipantesBackup);
                    ExecuteSearchParticipantesCommand();
                }
            }
            catch (Exception)
            {
                // A failure while fetching or tagging ends in this alert instead of propagating.
                await DisplayAlertApp("Aviso", "Não foi possível carregar a lista de participantes.", "OK");
            }
        }
    }
}
