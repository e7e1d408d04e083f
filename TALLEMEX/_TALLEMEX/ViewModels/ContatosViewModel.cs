/*
 * Backs the contacts page: it shows the contacts held by MessageService, filtered by SearchText,
 * and exposes pending invites for the invites button. LoadAsync reloads contacts, reapplies the
 * filter, and then fetches invites minus the locally ignored ones, in the same way as
 * ContatosConviteViewModel. Commands open contact details, the invites modal or the add-contact
 * popup, or export the list to a spreadsheet and share it. The export runs a storage-permission
 * check first, with LoadingValues blocking repeated taps.
 */
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using _TALLEMEX.UI.Util;
using _TALLEMEX.View;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Rg.Plugins.Popup.Extensions;

namespace _TALLEMEX.ViewModels
{


    public class ContatosViewModel : BaseViewModel
    {
        public MessageService MessageService;


        public ObservableCollection<Contato> ListaContatos { get; set; }
        public ObservableCollection<Contato> ListaConvites { get; set; } = new ObservableCollection<Contato>();

        /// <summary>
        /// Deferred LINQ query; it is materialised into a new ListaContatos each time Search runs.
        /// </summary>
        IEnumerable<Contato> contatosFiltrados;

        string _searchText = null;

        public ICommand DetalheContatoCommand => new Command<Contato>(async (contato) => await DetalheContato(contato));
        public ICommand ConvitesPageCommand => new Command(async () => await ConvitesPage());
        public ICommand ContatosAddCommand => new Command(async () => await ContatosAdd());
        public ICommand ExportContatosCommand => new Command(async () => await ExportContatos());

        public string ButtonText { get; set; }
        /// <summary>
        /// The setter stores the new text before calling Search, so the filter always uses the
        /// latest value.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);
                Search();
            }
        }

        string buttonExport = "EXPORTAR CONTATOS";
        /// <summary>
        /// This setter also runs Search; in LoadAsync that happens before contacts are reloaded,
        /// and Search runs again once they are.
        /// </summary>
        public string ButtonExport
        {
            get => buttonExport;
            set
            {
                SetProperty(ref buttonExport, value);
                Search();
            }
        }

        public ContatosViewModel(Eventos eventoAtual) 
        {
            this.EventoAtual = eventoAtual;
            ButtonText = TranslateString.TranslateText("PEDIDOS DE CONTATO");
            MessageService = MessageService.GetInstance();
        }

        public override async Task LoadAsync()
        {
            ButtonExport = TranslateString.TranslateText("EXPORTAR CONTATOS");

            // Must finish before Search so the filter works on the refreshed ListaContatosBackup.
            await MessageService.LoadContatosAsync();

            Search();

            // Same invite filtering as ContatosConviteViewModel.LoadAsync: ignored user codes are
            // removed from the fetched list.
            List<Contato> convitesIgnorados = new List<Contato>();
            var convitesignoradosbackup = serviceBackup.ReadLastBackup<Contato>(true);
            if (convitesignoradosbackup != null)
            {
                convitesIgnorados = new List<Contato>(convitesignoradosbackup);
            }

            IEnumerable<Contato> invites = await HubService.GetConvitesAsync();

            ListaConvites = new ObservableCollection<Contato>(invites);

            foreach (var ignorado in convitesIgnorados)
            {
                var contatoRemover = ListaConvites.FirstOrDefault(c => c.CodigoUsuario == ignorado.CodigoUsuario);

                if (contatoRemover != null)
                    ListaConvites.Remove(contatoRemover);
            }

            OnPropertyChanged("ListaConvites");
        }

        async Task DetalheContato(Contato contato)
        {
            // A null contact does nothing.
            if(contato != null)
            await PushAsync<ParticipantesDetailViewModel>(contato, EventoAtual);
        }

        async Task ConvitesPage()
        {
            await PushAsyncModal<ContatosConviteViewModel>(EventoAtual);
        }

        async Task ExportContatos()
        {
            if (!LoadingValues)
            {
                LoadingValues = true;
                try
                {

                    // Check first and request only when not granted; the Storage entry of the
                    // request result replaces the status only if present.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (status != PermissionStatus.Granted)
                    {
                        var statusDictionary = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                        if (statusDictionary.ContainsKey(Permission.Storage))
                        {
                            status = statusDictionary[Permission.Storage];
                        }
                    }

                    if (status != PermissionStatus.Granted)
                    {
                        // Still denied: on "Permitir" ask once more, and if that fails too, clear
                        // LoadingValues and open the app settings.
                        if (await DisplayAlertApp(
                                "Aviso", 
                                "Este aplicativo precisa de permissão para acessar sua pasta de downloads, entre nas configurações do aplicativo e habilite permissão para uso da memoria.",
                                "Permitir",
                                "Voltar"))
                        {
                            status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                            if (status != PermissionStatus.Granted)
                            {
                                LoadingValues = false;
                                CrossPermissions.Current.OpenAppSettings();
                            }
                        }
                    }

                    // Granted leads to the export; any other status except Unknown shows a denial
                    // message, and Unknown ends silently.
                    if (status == PermissionStatus.Granted)
                    {
                        string path = serviceBackup.SaveExcelFileContacts(ListaContatos, "Contatos.xlsx");

                        // Share file requests are behind this Xamarin.Essentials experimental
                        // flag, so it is enabled right before the share call.
                        Xamarin.Essentials.ExperimentalFeatures.Enable(Xamarin.Essentials.ExperimentalFeatures.ShareFileRequest);
                        await Xamarin.Essentials.Share.RequestAsync(
                            new Xamarin.Essentials.ShareFileRequest()
                            {
                                File = new Xamarin.Essentials.ShareFile(path)
                            });

                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        await DisplayAlertApp("Aviso", "Permissão negada. Não é possível continuar.", "OK");
                    }
                }
                catch (Exception)
                {
                    // Any exception in the permission or export steps shows one generic message;
                    // LoadingValues is cleared afterwards either way.
                    await DisplayAlertApp("Aviso", "Não foi possível exportar os contatos.", "OK");
                }
                LoadingValues = false;
            }
        }
        async Task ContatosAdd()
        {
            // With a null EventoAtual the lifted comparison null != 0 is true, so this branch runs
            // too; only a code of exactly 0 goes to the else branch.
            if (EventoAtual?.codigoevento != 0)
            {
                // The popup is created from its type name; if the result is not a PopupPage, the
                // cast gives null and the binding is skipped.
                var popup = Activator.CreateInstance(Type.GetType("_TALLEMEX.View.ContatosAddPage")) as Rg.Plugins.Popup.Pages.PopupPage;
                var vm = Activator.CreateInstance(typeof(ContatosAddViewModel), new Eventos[] { EventoAtual });
                if (popup != null)
                    popup.BindingContext = vm;

                // The popup is pushed on the master page's Detail navigation; with no master,
                // nothing opens.
                var master = GetMaster();
                if (master != null)
                    await master.Detail.Navigation.PushPopupAsync(popup);
            }
            else
            {
                // Without a selected event, the user is told so and sent to the event selection
                // page.
                await DisplayAlertApp("Aviso", "Selecione um evento antes de adicionar contatos.","Ok");
                await PushAsync<TrocarEventosViewModel>();
            }
        }
        public void Search()
        {
            // A contact matches when the search is empty, or when NomePessoa or NomeFantasia
            // contains the search text after RemoveAccents and ToUpper on both sides, e.g. "ana"
            // matches "ANA PAULA".
            contatosFiltrados = MessageService.ListaContatosBackup.Where(c =>
                     String.IsNullOrEmpty(SearchText)
                     || UtilsStrings.RemoveAccents(c.NomePessoa).ToUpper().Contains(UtilsStrings.RemoveAccents(SearchText).ToUpper())
                     || UtilsStrings.RemoveAccents(c.NomeFantasia).ToUpper().Contains(UtilsStrings.RemoveAccents(SearchText).ToUpper())
            );

            ListaContatos = new ObservableCollection<Contato>(contatosFiltrados);

            // ListaContatos is replaced rather than modified, so the view must be notified
            // explicitly.
            OnPropertyChanged("ListaContatos");
        }
    }
}
