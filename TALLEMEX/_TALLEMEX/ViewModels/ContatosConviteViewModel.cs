/*
 * Drives a modal list of pending contact-exchange invites for the current event. LoadAsync reads
 * the user's details and a saved list of ignored invites, fetches invites from HubService, and
 * hides any invite whose CodigoUsuario matches an ignored one. Accepting one or all invites posts
 * the code pairs to HubService, drops the accepted invites, reloads contacts through
 * MessageService and sends a push notification to the accepted users. Ignoring hides the invite
 * locally and saves it, with no server call. Each command handler checks IsLoading first so
 * actions don't overlap, and the modal closes when an action empties the list.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Abstractions;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class ContatosConviteViewModel : BaseViewModel
    {
        /// <summary>
        /// Reloaded after every successful accept so that contacts read from this MessageService
        /// reflect the new entries.
        /// </summary>
        MessageService MessageService;

        /// <summary>
        /// Set only in LoadAsync; while it is null, SendNotificacaoTrocasEfetuadas sends nothing.
        /// </summary>
        DadosPessoais UserDetails;

        public bool isloading;

        public string buttonAccept;


        /// <summary>
        /// Each property read builds a new Command instance.
        /// </summary>
        public ICommand FecharCommand => new Command(async () => await Fechar());
        public ICommand AceitarTrocaCommand => new Command<Contato>(async (contato) => await AceitarTroca(contato));
        public ICommand IgnorarCommand => new Command<Contato>(async (contato) => await Ignorar(contato));
        public ICommand AceitarTodosCommand => new Command(async () => await AceitarTodos());

        public bool IsLoading { get => isloading; set => SetProperty(ref isloading, value); }
        public string ButtonAccept { get => buttonAccept; set => SetProperty(ref buttonAccept, value); }

        /// <summary>
        /// True only with two or more invites; it depends on ListaConvites, so it is raised by hand
        /// after each change to the list.
        /// </summary>
        public bool TrocarTodos =>  ListaConvites.Count > 1;

        public ObservableCollection<Contato> ListaConvites { get; set; } = new ObservableCollection<Contato>();
        /// <summary>
        /// Invites the user chose to ignore; restored from serviceBackup in LoadAsync, appended in
        /// Ignorar, and saved again after every addition.
        /// </summary>
        List<Contato> convitesIgnorados = new List<Contato>();

        public ContatosConviteViewModel(Eventos eventoAtual) 
        {
            MessageService = MessageService.GetInstance();
            this.EventoAtual = eventoAtual;
            ButtonAccept = TranslateString.TranslateText("ACEITAR TROCA");
        }

        public override async Task LoadAsync()
        {
            UserDetails = serviceBackup.ReadLastBackup<DadosPessoais>();

            // When no backup exists, the empty list from the field initializer is kept.
            var convitesignoradosbackup = serviceBackup.ReadLastBackup<Contato>(true);
            if (convitesignoradosbackup != null)
            {
                convitesIgnorados = new List<Contato>(convitesignoradosbackup);
            }

            IEnumerable<Contato> invites = await HubService.GetConvitesAsync();

            // Replacing the collection does not notify the view by itself, hence the explicit
            // OnPropertyChanged calls below.
            ListaConvites = new ObservableCollection<Contato>(invites);

            // Matching is by CodigoUsuario, so an ignored entry hides the fetched invite with the
            // same user code even though they are different objects.
            foreach (var ignorado in convitesIgnorados)
            {
                var contatoRemover = ListaConvites.FirstOrDefault(c => c.CodigoUsuario == ignorado.CodigoUsuario);

                if (contatoRemover != null)
                    ListaConvites.Remove(contatoRemover);
            }

            OnPropertyChanged("TrocarTodos");
            OnPropertyChanged("ListaConvites");
        }

        async Task Fechar()
        {
            await Navigation.PopModalAsync();
        }

        async Task AceitarTodos()
        {
            if (!IsLoading)
            {

                IsLoading = true;

                // Both sequences come from the same list in the same order, so the joined strings
                // line up by position: invites (convidado 5, usuario 9) and (7, 12) send "5,7" and
                // "9,12".
                IEnumerable<int> Codigosconvidados = ListaConvites.Select(p => p.CodigoConvidado);

                IEnumerable<int> CodigosUsuariosConvites = ListaConvites.Select(p => p.CodigoUsuario);
                Dictionary<int, string> result = await HubService.PostTrocaCartaoAsync(String.Join(",", Codigosconvidados), String.Join(",", CodigosUsuariosConvites));

                // Only the first entry is checked; if its key is the current user's code, its
                // value is shown as a message and no invite is removed.
                var firstparticipante = result.FirstOrDefault();

                if (firstparticipante.Key == EventoAtual.codigousuario)
                {
                    await DisplayAlertApp("Aviso", firstparticipante.Value, "OK");
                }
                else
                {
                    // Invites whose CodigoUsuario appears among the returned keys count as
                    // accepted and are dropped; the rest stay.
                    ListaConvites = new ObservableCollection<Contato>(ListaConvites.Where(p => !result.Keys.Contains(p.CodigoUsuario)));

                    OnPropertyChanged("TrocarTodos");
                    OnPropertyChanged("ListaConvites");

                    await MessageService.LoadContatosAsync();
                    // Every returned key is notified in one call as a comma-separated list.
                    await SendNotificacaoTrocasEfetuadas(String.Join(",", result.Keys));

                    await DisplayAlertApp("Aviso", "Os contatos foram aceitos e adicionados na sua lista.", "OK");
                    if (ListaConvites.Count == 0)
                    {
                        await Navigation.PopModalAsync();
                    }
                }

                IsLoading = false;

            }
        }

        async Task AceitarTroca(Contato contato)
        {
            if (!IsLoading)
            {
                IsLoading = true;

                Dictionary<int, string> result = await HubService.PostTrocaCartaoAsync(contato.CodigoConvidado.ToString(), contato.CodigoUsuario.ToString());

                var firstparticipante = result.FirstOrDefault();

                // Success is recognised only by the text "TROCA EFETUADA" in the first returned
                // value; any other value is shown to the user as is.
                if (firstparticipante.Value.Contains("TROCA EFETUADA"))
                {
                    // Removing from the existing collection raises CollectionChanged for the view,
                    // so only TrocarTodos needs a manual notification.
                    ListaConvites.Remove(contato);

                    OnPropertyChanged("TrocarTodos");

                    await MessageService.LoadContatosAsync();

                    await SendNotificacaoTrocasEfetuadas(firstparticipante.Key.ToString());

                    await DisplayAlertApp("Aviso", TranslateString.TranslateText("O contato foi aceito e adicionado na sua lista."), "OK");
                    if (ListaConvites.Count == 0)
                    {
                        await Navigation.PopModalAsync();
                    }
                }
                else
                {
                    await DisplayAlertApp("Aviso", firstparticipante.Value, "Ok");
                }

                IsLoading = false;
            }
        }

        /// <summary>
        /// The notification carries this user's name, the event name and code, the target user
        /// codes in userssends and this user's code in usersremove.
        /// </summary>
        async Task SendNotificacaoTrocasEfetuadas(string codigousuariotrocasefetuadas)
        {
            if (!string.IsNullOrEmpty(codigousuariotrocasefetuadas) && UserDetails != null)
            {
                await HubService.PostPushNotification(new NotificacaoModel()
                {
                    AbrirPagina = "SEM DIRECIONAMENTO",
                    message = TranslateString.TranslateText("Agora você já pode se comunicar com") + " " + UserDetails.nomeusuario + " " + TranslateString.TranslateText("na seção de mensagens do app.") + Environment.NewLine + TranslateString.TranslateText("Clique no botão abaixo e acesse seus contatos."),
                    submessagent = UserDetails.nomeusuario + " " + TranslateString.TranslateText("aceitou seu convite!"),
                    title = EventoAtual.codigoconvidado.ToString(),
                    titulont = EventoAtual.codigoconvidado.ToString(),
                    typeofnotificationnt = "0",
                    Eventname = EventoAtual.nomeevento,
                    userssends = codigousuariotrocasefetuadas,
                    Eventcode = EventoAtual.codigoevento.ToString(),
                    idmodel=EventoAtual.codigoconvidado,
                    usersremove = UserDetails.codigousuario.ToString()

                });
            }
        }

        async Task Ignorar(Contato contato)
        {

            if (!IsLoading)
            {
                IsLoading = true;

                // Nothing changes unless the user picks "Sim".
                if (await DisplayAlertApp("Aviso", "Tem certeza que deseja ignorar " + contato.NomePessoa + "?", "Sim", " Não"))
                {
                    ListaConvites.Remove(contato);

                    convitesIgnorados.Add(contato);
                    serviceBackup.WriteLastBackup<Contato>(convitesIgnorados);

                    if (ListaConvites.Count == 0)
                    {
                        await Navigation.PopModalAsync();
                    }
                }

                IsLoading = false;
            }
        }
    }
}
