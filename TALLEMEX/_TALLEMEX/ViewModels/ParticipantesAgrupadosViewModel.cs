/*
 * View model for the participant list, grouped as people or companies, with accent- and
 * case-insensitive search, a type filter, navigation to details and Excel export. LoadAsync
 * fetches the groups from HubService and falls back to the last local backup when none come back.
 * ParticipantesBackup holds the full data used for export, and ParticipantesBackupSearch is the
 * source the search filters. ExecuteSearchParticipantes replaces the bound Participantes
 * collection and adds a "not found" placeholder item when nothing matches. Tapping that
 * placeholder is ignored.
 */
using _TALLEMEX.Models;
using _TALLEMEX.UI.Util;
using FFImageLoading;
using Plugin.Multilingual;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class ParticipantesAgrupadosViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound list, replaced wholesale by each search rather than edited in place.
        /// </summary>
        public ObservableCollection<ParticipantesAgrupados> Participantes { get; set; }
        public ObservableCollection<ParticipantesAgrupados> ParticipantesBackupSearch { get; set; }
        public ObservableCollection<ParticipantesAgrupados> ParticipantesBackup { get; set; }
        public ObservableCollection<string> FilterOptions { get; }
        public Dictionary<string, bool> Filtros { get; }
        /// <summary>
        /// Replaced by the translated label in the constructor, so SelectedFilter always starts as
        /// a key of Filtros.
        /// </summary>
        public string _selectedFilter = "Todos";
        private string _searchText = string.Empty;

        public string SelectedFilter
        {
            get { return _selectedFilter; }
            set { SetProperty(ref _selectedFilter, value, "SelectedFilter"); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value, "SearchText"); }
        }

        public ICommand SelectedParticipantesCommandUsersCard { get; }

        public ICommand ExecuteSearchParticipantesCommand { get; }

        public ParticipantesAgrupadosViewModel(Eventos eventoAtual)
        {
            _selectedFilter = TranslateString.TranslateText("Todos");
            EventoAtual = eventoAtual;
            Participantes = new ObservableCollection<ParticipantesAgrupados>();
            ParticipantesBackupSearch = new ObservableCollection<ParticipantesAgrupados>();
            ParticipantesBackup = new ObservableCollection<ParticipantesAgrupados>();
            SelectedParticipantesCommandUsersCard = new Command<ParticipantesAgrupados>(async participante => await ExecuteShowCardParticipantesCommand(participante));
            ExecuteSearchParticipantesCommand = new Command(ExecuteSearchParticipantes);

            var filerAll = TranslateString.TranslateText("Todos");
            var filerUsers = TranslateString.TranslateText("Executivos convidados");
            var filerEmpresas = TranslateString.TranslateText("Empresas parceiras");

            Filtros = new Dictionary<string, bool>()
            {
                { filerAll, true },
                { filerUsers, false },
                { filerEmpresas, true }
            };
            FilterOptions = new ObservableCollection<string>(Filtros.Keys);
        }

        /// <summary>
        /// The placeholder is recognised by its name in either untranslated or translated form.
        /// Groups where no participant has checked in only produce an alert. Otherwise navigation
        /// needs a non-zero quota code and a positive current user code: a person opens the first
        /// participant's detail page, and a company opens the grouped detail page.
        /// </summary>
        private async Task ExecuteShowCardParticipantesCommand(ParticipantesAgrupados participante)
        {
            if (participante.NomePessoaEmpresa == "Nenhum participante encontrado." || participante.NomePessoaEmpresa == TranslateString.TranslateText("Nenhum participante encontrado."))
                return;

            if (participante?.Participantes?.FirstOrDefault(x => x.CheckIn == true)?.CheckIn != true)
                await DisplayAlertApp(TranslateString.TranslateText("Aviso"), participante.NomePessoaEmpresa + ' ' + TranslateString.TranslateText("ainda não chegou no evento, verifique mais tarde."), "OK");
            else
            {
                if (participante != null && participante.CodigoCotaConvidado != 0 && EventoAtual.codigousuario > 0)
                {
                    if (!participante.Empresa)
                        await PushAsync<ParticipantesDetailViewModel>(participante.Participantes.FirstOrDefault(), EventoAtual);
                    else
                        await PushAsync<ParticipantesAgrupadosDetailViewModel>(participante, EventoAtual);
                }
            }
        }

        private void ExecuteSearchParticipantes()
        {
            var filerAll = TranslateString.TranslateText("Todos");
            var participantes = ParticipantesBackupSearch.Where(c =>
                (c.NomeFantasia.RemoveAccents().ToUpper().Contains(SearchText.RemoveAccents().ToUpper()) ||
                c.NomePessoaEmpresa.RemoveAccents().ToUpper().Contains(SearchText.RemoveAccents().ToUpper()) ||
                c.Participantes.Select(p => p.NomePessoa.RemoveAccents().ToUpper()).Any(p => p.Contains(SearchText.RemoveAccents().ToUpper())) ||
                string.IsNullOrEmpty(SearchText))
                && (c.Empresa == Filtros[SelectedFilter] || SelectedFilter == filerAll));

            // Because a new instance is assigned, the explicit OnPropertyChanged below is what
            // makes the view rebind.
            Participantes = new ObservableCollection<ParticipantesAgrupados>(participantes);

            if (Participantes.Count == 0)
            {
                // The Text/traducao pair on TranslateString translates the two placeholder
                // strings. The placeholder shows the hint followed by the text that was searched.
                TranslateString.Text = "Nenhum participante encontrado.";
                var solicitacao1 = TranslateString.traducao;
                TranslateString.Text = "Verifique o nome informado: ";
                var solicitacao2 = TranslateString.traducao;
                var nenhumencontrado = new ParticipantesAgrupados { NomePessoaEmpresa = solicitacao1, NomeFantasia = solicitacao2 + SearchText, Img = "CIO.png", ImgTipoConvidado = "CIO.png", ColorTpConvidado = Color.Green };
                Participantes.Add(nenhumencontrado);
            }

            OnPropertyChanged("Participantes");
        }

        public override async Task LoadAsync()
        {
            // An empty server result is treated as unavailable data and replaced by the last
            // backup.
            var participantesAgrupados = await HubService.GetParticipantesAgrupadosAsync();

            if (!participantesAgrupados.Any())
            {
                participantesAgrupados = serviceBackup.ReadLastBackup<ParticipantesAgrupados>(true, string.Empty);
            }

            ParticipantesBackup = new ObservableCollection<ParticipantesAgrupados>(participantesAgrupados);

            // The search runs again only when the loaded items differ from the current search
            // source under the model's equality. If both are empty, the search is skipped and no
            // placeholder is shown.
            if (!ParticipantesBackup.SequenceEqual(ParticipantesBackupSearch))
            {
                ParticipantesBackupSearch = new ObservableCollection<ParticipantesAgrupados>(ParticipantesBackup);
                ExecuteSearchParticipantes();
            }
        }

        public ICommand ExportGuestsCommand
        {
            get
            {
                return new Command(async () => await GuestsExportCommand());
            }
        }

        /// <summary>
        /// Exports the full ParticipantesBackup, not the filtered list. Media library permission is
        /// checked only after storage is granted. A denied status shows an alert, while Unknown
        /// shows nothing. Any exception ends in a generic alert, and LoadingValues is then cleared.
        /// </summary>
        private async Task GuestsExportCommand()
        {
            if (!LoadingValues)
            {
                LoadingValues = true;

                try
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                    if (status != PermissionStatus.Granted)
                    {
                        status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                    }
                    if (status == PermissionStatus.Granted)
                    {
                        status = await CrossPermissions.Current.CheckPermissionStatusAsync<MediaLibraryPermission>();

                        if (status != PermissionStatus.Granted)
                        {
                            status = await CrossPermissions.Current.RequestPermissionAsync<MediaLibraryPermission>();
                        }
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        // Spaces in the event name become underscores; an event "Tech Summit"
                        // gives "Participantes_Tech_Summit.xlsx", with the prefix translated.
                        var fileName = serviceBackup.SaveExcelFileGuests(ParticipantesBackup, TranslateString.TranslateText("Participantes") + "_" + EventoAtual.nomeevento.Replace(" ", "_") + ".xlsx");

                        // The sharing feature flag is enabled right before sharing the path
                        // returned by SaveExcelFileGuests.
                        ExperimentalFeatures.Enable(ExperimentalFeatures.ShareFileRequest);

                        await Share.RequestAsync(new ShareFileRequest
                        {
                            File = new ShareFile(fileName)
                        });
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        await DisplayAlertApp("Aviso", "Permissão negada. Não é possível continuar.", "OK");
                    }
                }
                catch (Exception)
                {
                    await DisplayAlertApp("Aviso", "Não foi possível exportar os participantes.", "OK");
                }
                LoadingValues = false;
            }
        }
    }
}
