/*
 * Builds the grouped event list and switches the app to a tapped event. LoadAsync reads the
 * backed-up event list to find the event flagged eventoatual. It fetches events from HubService
 * when online, or falls back to the backup. It sorts them by date into current, upcoming and past
 * groups, puts a group built from the "semanas" list ahead of them, writes the list back to backup
 * and registers the push token. Tapping an item runs ExecuteDetailTrocarEventosCommand, which
 * moves the eventoatual flag in the backed-up list to the chosen event, rebuilds HubService for it
 * and resets navigation to the main page. The eventoatual flag in backup is the state the two
 * paths share.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Models.ListViews;
using _TALLEMEX.Service;
using _TALLEMEX.UI;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class TrocarEventosViewModel : BaseViewModel
    {
        /// <summary>
        /// Disabled while a switch runs so repeated taps are ignored, and enabled again on the
        /// alert paths; it is only touched when it has been assigned.
        /// </summary>
        public Xamarin.Forms.ListView ListviewTrocar;

        public IEnumerable<Eventos> eventosAtuais;

        public ObservableCollection<ListViewEventos> ListViewTrocarEventos { get; set; }

        ControlConnect VerifyConnections = new ControlConnect();

        /// <summary>
        /// Fetches the chosen event's data in ExecuteDetailTrocarEventosCommand, using one of two
        /// methods depending on the event's dates and type.
        /// </summary>
        ControlBackup Backupsevento = new ControlBackup();

        private bool trocarevento;
        public bool TrocarEvento
        {
            get => trocarevento;
            set
            {
                SetProperty(ref trocarevento, value, "TrocarEvento");
            }
        }

        private bool connectionResponse;
        public bool ConnectionResponse
        {
            get => connectionResponse;
            set
            {
                SetProperty(ref connectionResponse, value, "ConnectionResponse");
            }
        }



        /// <summary>
        /// ShowEventCommand is the tap handler; HubService starts with no event until one is
        /// chosen.
        /// </summary>
        public TrocarEventosViewModel()
        {
            ListViewTrocarEventos = new ObservableCollection<ListViewEventos>();
            ShowEventCommand = new Command<Eventos>(ExecuteDetailTrocarEventosCommand);
            HubService = new HubApiService();
        }

        public override async Task LoadAsync()
        {

            LoadingValues = true;

            // Finds the previously current event; the loop does not stop early, so if several are
            // flagged the last one wins.
            var eventoAnterior = serviceBackup.ReadLastBackup<Eventos>(true);

            Eventos EventoAnterior = new Eventos();

            if (eventoAnterior != null)
            {
                foreach (var evento in eventoAnterior)
                {
                    if (evento.eventoatual)
                    {
                        EventoAnterior = evento;
                    }
                };
            }

            IEnumerable<Eventos> eve = new List<Eventos>();

            // A new collection replaces the bound one, so the view only sees the groups after the
            // notification near the end of this method.
            ListViewTrocarEventos = new ObservableCollection<ListViewEventos>();

            // Offline, eve stays an empty list; a null hub result also becomes an empty list, so
            // the fallback check below handles both cases the same way.
            if (await ConnectionsService.VerifyConnect())
            {
                eve = await HubService.GetEventosAsync() ?? new List<Eventos>();
            }

            // With no events from the hub, the backed-up list is shown instead.
            if (eve != null && eve.Count() <= 0 && eventoAnterior != null && eventoAnterior.Count() >= 0)
            {
                eve = eventoAnterior;
            }

            ListViewTrocarEventos.Clear();

            List<Eventos> proximoseventos = new List<Eventos>();
            List<Eventos> eventosatuais = new List<Eventos>();
            List<Eventos> eventosanteriores = new List<Eventos>();

            // With no events at all, a single placeholder goes into the current group so the list
            // is never empty.
            if (eve.Count() <= 0)
            {
                eventosatuais.Add(new Eventos()
                {
                    anoedicao = DateTime.Now.Year,
                    codigoconvidado = 0,
                    codigoevento = 0,
                    cortitulos = "#000000",
                    DataInicio = DateTime.Now,
                    DataTermino = DateTime.Now,
                    eventoatual = true,
                    IsCurrentEvent = false,
                    logotipo = "inativo.png",
                    local = "Rua Exemplo, 100",
                    nomeevento = "Nenhum Evento",
                    situacaoevento = 0,
                    tipoconvidado = 0,
                    tituloapresentacao = "Voce não está inscrito em nenhum evento!",
                    tipoevento = 0,
                    cortextos = "#000000"
                });
            }
            else
            {
                foreach (var evento in eve)
                {
                    // Carries the earlier selection over to the fresh list by matching
                    // codigoevento, so the current flag survives a reload.
                    if (EventoAnterior != null && evento.codigoevento == EventoAnterior.codigoevento)
                    {
                        evento.eventoatual = true;
                        evento.IsCurrentEvent = true;
                    }

                    // Compares dates only, without time of day, and the checks run in order. For
                    // example, if today is the 10th, an event from the 8th to the 12th is current,
                    // one from the 15th to the 20th is upcoming, and one from the 1st to the 5th
                    // is past. An event that matches none of the three checks is not listed.
                    if (evento.DataInicio.Date <= DateTime.Now.Date && evento.DataTermino.Date >= DateTime.Now.Date)
                    {
                        eventosatuais.Add(evento);
                    }
                    else if (evento.DataInicio.Date >= DateTime.Now.Date && evento.DataTermino.Date >= DateTime.Now.Date)
                    {
                        proximoseventos.Add(evento);
                    }
                    else if (evento.DataInicio.Date <= DateTime.Now.Date && evento.DataTermino.Date <= DateTime.Now.Date)
                    {
                        eventosanteriores.Add(evento);
                    }

                }
            }

            ListViewEventos SemanaConhecimento = null;

            ListViewEventos grupoAtual = null;
            ListViewEventos grupoProximos = null;
            ListViewEventos grupoAnteriores = null;

            // Called whether or not the device is online; a null result falls back to the
            // backed-up weeks.
            var semanas = await HubService.GetSemanasConhecimento();

            if (semanas == null)
            {
                semanas = serviceBackup.ReadLastBackup<Models.SemanaConhecimento>(true);
            }

            if (semanas != null)
            {
                List<Eventos> eventosSemana = new List<Eventos>();

                foreach (var semana in semanas)
                {
                    // Each week becomes a pseudo-event with codigoevento 666999, which the tap
                    // handler recognizes. Its name is lowercased, stripped of the prefix,
                    // uppercased and trimmed. For example, "Semana do Conhecimento: X" becomes
                    // "X", and a null assunto gives a null name.
                    eventosSemana.Add(new Eventos()
                    {
                        anoedicao = semana.data_inicio.Year,
                        codigoconvidado = 0,
                        codigoevento = 666999,
                        cortitulos = "#eff542",
                        DataInicio = semana.data_inicio.Date,
                        DataTermino = semana.data_fim.Date,
                        eventoatual = false,
                        IsCurrentEvent = false,
                        logotipo = "https://events.example/resources/resources/images/semanaconhecimento/" + semana.logo_mobile,
                        local = "Rua Exemplo, 100",
                        nomeevento = semana.assunto?.ToLower()?.Replace("semana do conhecimento:", "")?.ToUpper()?.Trim(),
                        situacaoevento = 0,
                        tipoconvidado = 0,
                        tituloapresentacao = "Semana do conhecimento",
                        tipoevento = 0,
                        cortextos = "#eff542"
                    });
                }

                SemanaConhecimento = new ListViewEventos("Semana do conhecimento", eventosSemana);
            }

            // Added first so this group appears at the top of the list.
            if (SemanaConhecimento != null)
            {
                ListViewTrocarEventos.Add(SemanaConhecimento);
            }

            if (eventosatuais.Count > 0)
            {
                // The current group is sorted by start date, and the item with only nomeevento set
                // is inserted afterwards, so it stays first.
                grupoAtual = new ListViewEventos("Evento atual", eventosatuais.OrderBy(x => x.DataInicio).ToList());

                grupoAtual.Eventos.Insert(0, new Eventos() { nomeevento = "Semana do conhecimento" });

                ListViewTrocarEventos.Add(grupoAtual);
            }

            if (proximoseventos.Count > 0)
            {
                grupoProximos = new ListViewEventos("Próximos eventos", proximoseventos.OrderBy(x => x.DataInicio).ToList());

                ListViewTrocarEventos.Add(grupoProximos);
            }

            if (eventosanteriores.Count > 0)
            {
                // Unlike the other groups, past events keep their source order.
                grupoAnteriores = new ListViewEventos("Eventos anteriores", eventosanteriores);

                ListViewTrocarEventos.Add(grupoAnteriores);
            }

            // When no group was added, the login's own event is saved as a one-item backup under
            // key "0". An empty "Nenhum evento" group is then shown, and the app moves to
            // InformacoesViewModel.
            if (ListViewTrocarEventos.Count <= 0)
            {
                Login login = serviceBackup.ReadLastBackup<Login>();

                if (login.evento != null)
                {
                    List<Eventos> eventsdefault = new List<Eventos>();

                    eventsdefault.Add(login.evento);

                    serviceBackup.WriteLastBackup(eventsdefault, "0");
                }

                grupoAnteriores = new ListViewEventos(TranslateString.TranslateText("Nenhum evento"));

                ListViewTrocarEventos.Add(grupoAnteriores);

                await PushAsync<InformacoesViewModel>(EventoAtual);
            }

            // Saves eve with the eventoatual flags set above; the tap handler reads this backup.
            serviceBackup.WriteLastBackup<Eventos>(eve, "");

            // Offline, only the first group is flagged so the view can show the offline state.
            if (!await ConnectionsService.VerifyConnect())
            {
                ListViewTrocarEventos[0].ConnectionResponse = true;
            }

            OnPropertyChanged("ListViewTrocarEventos");

            // The push token is registered with the backed-up user's codigousuario; without a
            // saved login, an empty Login supplies the default value.
            PushModel Token = serviceBackup.ReadLastBackup<PushModel>();

            if (Token != null && !string.IsNullOrEmpty(Token.TokenPush))
            {
                Login UserDetail = new Login();

                UserDetail = serviceBackup.ReadLastBackup<Login>();

                if (UserDetail == null)
                {
                    UserDetail = new Login();
                }

                await HubService.InsertNotificationBaseAsync(Token.TokenPush.ToString(), UserDetail.codigousuario.ToString());
            }

            LoadingValues = false;
        }

        // Command da ação do click na lista
        public Command<Eventos> ShowEventCommand { get; }
        /// <summary>
        /// This handler is async void, so exceptions are not returned to the Command. LoadingValues
        /// is reset only at the end.
        /// </summary>
        private async void ExecuteDetailTrocarEventosCommand(Eventos SelectedEvent)
        {
            LoadingValues = true;

            if (ListviewTrocar != null)
            {
                ListviewTrocar.IsEnabled = false;
            }

            if (await ConnectionsService.VerifyConnect())
            {
                // Uses the list written by LoadAsync, and asks the hub only when that backup is
                // missing or empty.
                IEnumerable<Eventos> eve = serviceBackup.ReadLastBackup<Eventos>(true);

                // 666999 marks the week entries built in LoadAsync; they open a web page for the
                // user instead of switching events.
                if (SelectedEvent.codigoevento == 666999)
                {
                    await PushAsync<TransparenciaViewModel>($"https://events.example/controladora/semanaconhecimento/paramlog/{HubService.UserDetail.codigousuario}/webview/mobile", false);
                }
                else
                {

                    if (eve == null || eve.Count() <= 0)
                    {
                        eve = await HubService.GetEventosAsync();
                    }

                    // If the hub also fails, an alert is shown and the method falls through to
                    // reset LoadingValues.
                    if (eve == null)
                    {
                        if (ListviewTrocar != null)
                        {
                            ListviewTrocar.IsEnabled = true;
                        }

                        await DisplayAlertApp("Aviso", "Não foi possível carregar os eventos. Tente novamente.", "Ok");
                    }

                    if (eve != null)
                    {
                        // Exactly the tapped event ends up flagged. SelectedEvent is swapped for
                        // the list's own instance so the checks below use the full stored data,
                        // not the tapped row.
                        foreach (var evento in eve)
                        {
                            if (evento.eventoatual)
                            {
                                evento.eventoatual = false;
                                evento.IsCurrentEvent = false;
                            }

                            if (evento.codigoevento == SelectedEvent.codigoevento)
                            {
                                evento.eventoatual = true;
                                evento.IsCurrentEvent = true;
                                SelectedEvent = evento;
                                EventColor = evento.cortitulos;
                            }
                        }

                        // The event list is written after DeleteFilesBackupTrocarEventos runs, so
                        // the new flags are what later loads read.
                        serviceBackup.DeleteFilesBackupTrocarEventos();

                        serviceBackup.WriteLastBackup<Eventos>(eve, "");

                        // This service, bound to the chosen event, is the one handed to the main
                        // view model and to the pushed page.
                        HubService = new HubApiService(SelectedEvent);

                        // Uses the next-events backup when the start is at least a month away, the
                        // event is not eventoAtivo and tipoevento is neither 3084 nor 3147. For
                        // example, with today on 10 March, a start of 15 April gives 15 March,
                        // which is on or after today, so this branch runs. A start of 1 April
                        // gives 1 March, so the else branch runs.
                        if (SelectedEvent.DataInicio.Date.AddMonths(-1) >= DateTime.Now.Date && !SelectedEvent.eventoAtivo && SelectedEvent.tipoevento != 3084 && SelectedEvent.tipoevento != 3147)
                        {
                            Backupsevento.GetBackupListsEventFromNextEventsApp(SelectedEvent);
                        }
                        else
                        {
                            Backupsevento.GetBackupListsEventFromApp(SelectedEvent);
                        }

                        // The first page on the navigation stack is expected to hold the
                        // MainViewModel; if its BindingContext is something else, the update is
                        // skipped.
                        var mainVM = Application.Current.MainPage.Navigation.NavigationStack.ToList().First().BindingContext as MainViewModel;

                        if (mainVM != null)
                        {
                            mainVM.HubServiceMain = HubService;
                        }

                        var DetailPage = new DetailPage();

                        // Navigation is reset onto a fresh DetailPage before the main view model
                        // is pushed with the new service.
                        ClearMain(DetailPage, Navigation);

                        await PushAsync<MainViewModel>(HubService, false, null, true, false);
                        
                    }
                }

            }
            else
            {
                // Offline switching is refused: the list is enabled again, an alert is shown and
                // the list is refreshed through RefreshCommandPush.
                ListviewTrocar.IsEnabled = true;

                await DisplayAlertApp("Aviso", "Não é possivel trocar de evento no modo off-line. Verifique sua conexão e tente novamente.", "Ok");

                RefreshCommandPush.Execute(this);
            }

            LoadingValues = false;

        }

    }
}
