/*
 * Client for the backend REST API of an event app. Each public method builds a URL from
 * Constants.BaseEndpoint and the codes held in eventoAtual or UserDetail, adds an Authorization
 * header, sends the request through a shared HttpClient, and maps one named property of the JSON
 * reply onto a model. Many methods first pick the current event out of the backed-up Eventos list.
 * Results are often written to BackupService, and failures are caught and turned into an empty
 * model, a backup copy, null or a status string. QR and SMS logins store the Login that later
 * calls reload into UserDetail.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace _TALLEMEX.Service
{
    /// <summary>
    /// The interface implementation consumed by the view models. It is stateful: eventoAtual,
    /// UserDetail and the Constants endpoints are rewritten by its own methods, so the order of
    /// calls on one instance changes which event, token and base URL later requests use.
    /// </summary>
    public class HubApiService : IHubApiService
    {
        /// <summary>
        /// Holds the base endpoint, the push-notification host and the token header source. Each
        /// constructor creates its own instance. PostUserQR writes BaseEndpoint and HubApifenbeLia
        /// through it, which selects the host that later requests on this instance go to.
        /// </summary>
        Constants Constants;
        /// <summary>
        /// The logged-in user's data. Its codigousuario goes into URLs and form fields, and its
        /// Token goes into the "Bearer"/"BEARER" headers. Most bearer-based methods reload it from
        /// the Login backup when Token is null or empty, just before building the header.
        /// </summary>
        public Login UserDetail { get; set; }
        /// <summary>
        /// One HttpClient shared by almost every request. It is created with the 25-second timeout
        /// below, and PostUserQR calls CancelPendingRequests on it, which aborts any other request
        /// still in flight on this same client.
        /// </summary>
        HttpClient client;
        /// <summary>
        /// VerifyConnect on this object gates GetAgendaUserAsync, GetActivitiesAsync and
        /// GetEventosAsync. When it reports no connection, those methods return their initial empty
        /// list without sending anything.
        /// </summary>
        UI.Controls.ControlConnect serviceConnections = new UI.Controls.ControlConnect();
        /// <summary>
        /// Offline store used throughout. WriteLastBackup saves the latest successful result per
        /// model type, sometimes under an extra string key. ReadLastBackup retrieves it, and when
        /// its first argument is true it is used as a list.
        /// </summary>
        BackupService serviceBackup = new BackupService();
        /// <summary>
        /// Timeout applied to the shared client. When it elapses, SendAsync throws, and the
        /// surrounding catch blocks turn that into their usual failure value. PostMeusDadosAsync
        /// uses its own client with 60 seconds instead, because it may upload an image.
        /// </summary>
        TimeSpan timeoutHub = TimeSpan.FromSeconds(25);

        /// <summary>
        /// Default constructor. It restores both the current event and the login from the last
        /// backups, so a service created after a previous session can issue requests straight away.
        /// </summary>
        public HubApiService()
        {
            client = new HttpClient() { Timeout = timeoutHub};
            Constants = new Constants();
            // Takes the first backed-up event flagged eventoatual. The null-conditional chain
            // leaves eventoAtual null when there is no backup or no flagged event. Later methods
            // then try to resolve it again before they build their URLs.
            eventoAtual = serviceBackup.ReadLastBackup<Eventos>(true, string.Empty)?.Where(x => x.eventoatual)?.FirstOrDefault();
            UserDetail = serviceBackup.ReadLastBackup<Login>();
        }

        /// <summary>
        /// Used when the caller already knows which event to work with. Only the login is read from
        /// backup here, and the given event becomes eventoAtual as is.
        /// </summary>
        public HubApiService(Eventos evento)
        {
            client = new HttpClient() { Timeout = timeoutHub };
            Constants = new Constants();
            eventoAtual = evento;
            UserDetail = serviceBackup.ReadLastBackup<Login>();
        }

        /// <summary>
        /// Used before anyone is logged in. It starts from new Eventos and Login objects instead of
        /// reading any backup. The login argument only selects this overload; its value is never
        /// read.
        /// </summary>
        public HubApiService(bool login)
        {
            client = new HttpClient() { Timeout = timeoutHub };
            Constants = new Constants();
            eventoAtual = new Eventos();
            UserDetail = new Login();
        }

        #region REQUESTS
        /// <summary>
        /// Loads the user's agenda, or the companion agenda when acompanhante is 1, for the current
        /// event. It returns an empty list when offline, on a non-success status or on any
        /// exception. When the server sends no items, it returns a single translated "free time"
        /// placeholder instead.
        /// </summary>
        public async Task<IEnumerable<Agenda>> GetAgendaUserAsync(int acompanhante)
        {
            IEnumerable<Agenda> AgendaUser = new List<Models.Agenda>();
            if (await serviceConnections.VerifyConnect())
            {
                try
                {
                    string tipoagendanome = "";
                    // Chooses which JSON property holds the agenda. For example, 1 reads
                    // "dataAgendaAcompanhantes", while 0 or any other number reads "dataAgenda".
                    // The same number is also sent in the URL and used as the backup key.
                    if(acompanhante == 1)
                    {
                        tipoagendanome = "dataAgendaAcompanhantes";
                    }
                    else
                    {
                        tipoagendanome = "dataAgenda";
                    }
                    // Resolves the current event when none is set or its code is 0. The loop has
                    // no break, so if several backed-up events are flagged eventoatual, the last
                    // one wins.
                    if (EventoAtual() == null || EventoAtual().codigoevento == 0)
                    {
                        if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                        {
                            foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                            {
                                if (item.eventoatual)
                                {
                                    eventoAtual = item;
                                }
                            }
                        }
                    }

                    // The path carries the guest, event and guest-type codes plus the device's
                    // local time zone Id. The Id is escaped because zone Ids such as
                    // "America/Sao_Paulo" contain '/', which would otherwise split the path. The
                    // language segment is fixed to pt.
                    var request = new HttpRequestMessage(HttpMethod.Get, $"{Constants.BaseEndpoint}agendas/codigoconvidado/{eventoAtual.codigoconvidado}/codigoevento/{eventoAtual.codigoevento}/tipoconvidado/{eventoAtual.tipoconvidado}/acompanhante/{acompanhante}/lang/pt/timezone/" + Uri.EscapeDataString(TimeZoneInfo.Local.Id));
                    // Authorization comes from Constants.GetTokens() here, not from
                    // UserDetail.Token. The methods in this file use one of these two sources
                    // depending on the endpoint.
                    request.Headers.Add("Authorization", Constants.GetTokens());

                    var response = await client.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // The null-conditional operator makes a missing property produce null
                        // instead of an exception. That null is handled by the placeholder branch
                        // just below.
                        AgendaUser = JObject.Parse(content)[tipoagendanome]?.ToObject<IEnumerable<Agenda>>();

                        // On a null or empty agenda, it builds one placeholder entry that spans
                        // from now until one hour from now. This keeps the screen showing a "no
                        // activity / free time" card instead of an empty list.
                        if(AgendaUser == null || AgendaUser.Count() <= 0)
                        {
                            BaseViewModel generico = new BaseViewModel();
                            List<Agenda> AgendaVazio = new List<Agenda>();
                            // TranslateString is a single object that gets reused. Each text must
                            // be read back through traducao right after its Text is set, before
                            // the next Text overwrites it.
                            generico.TranslateString.Text = "Nenhuma atividade.";
                            var nenhumaAtividade = generico.TranslateString.traducao;
                            generico.TranslateString.Text = "TEMPO LIVRE";
                            var tempoLivre = generico.TranslateString.traducao;
                            generico.TranslateString.Text = "Livre";
                            var livre = generico.TranslateString.traducao;
                            generico.TranslateString.Text = "Você não possui nenhuma atividade agendada para a hora atual de hoje. Aproveite para relaxar!";
                            var aproveiteParaRelaxar = generico.TranslateString.traducao;
                            // The placeholder has CodigoCota 0, a red ColorItem, version 0 and the
                            // local "Icon.png" logo. Its DiaSemana is the English weekday name
                            // that DayOfWeek.ToString() returns.
                            Agenda agendaVazio = new Agenda
                            {
                                NomeAtividade = nenhumaAtividade,
                                DataInicio = DateTimeOffset.Now,
                                DataTermino = DateTimeOffset.Now.AddHours(1),
                                Descricao = aproveiteParaRelaxar,
                                LogoPatrocinador = "Icon.png",
                                Categoria = livre,
                                Local = tempoLivre,
                                NomePatrocinador = "fenbeLia",
                                CodigoCota = 0,
                                ColorItem = "#ff0000",
                                dataAtualizacao = DateTime.Now,
                                DiaSemana = DateTime.Now.DayOfWeek.ToString(),
                                IsLast = false,
                                IsPat = false,
                                Mapa = "",
                                OpacityCell = 1,
                                version = 0,
                            };
                            AgendaVazio.Add(agendaVazio);

                            AgendaUser = AgendaVazio;
                        }

                        // Atualizar dataAtualizacao
                        foreach (var agenda in AgendaUser)
                        {
                            // Stamps every item, including the placeholder, with the time of this
                            // fetch, so the stored copy shows when it was last refreshed.
                            agenda.dataAtualizacao = DateTime.Now;
                        }

                        // Backups are keyed by the acompanhante number as a string, for example
                        // "0" or "1". This keeps the user's own agenda and the companion agenda in
                        // separate stored copies.
                        var lastbackup = serviceBackup.ReadLastBackup<Agenda>(true, acompanhante.ToString());
                        if (AgendaUser != null && AgendaUser.Count() > 0)
                        {
                            // Saves whatever is now in AgendaUser (server items or the
                            // placeholder) under the same acompanhante key that was read above.
                            serviceBackup.WriteLastBackup(AgendaUser, acompanhante.ToString());
                        }
                        else if (AgendaUser == null && lastbackup.Count() > 0)
                        {
                            //se traz tudo nulo e tem backup, retorno o backup
                            serviceBackup.WriteLastBackup(lastbackup, acompanhante.ToString());
                            return lastbackup; //backup is OK
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, including JSON that cannot be parsed or a timeout, produces an
                    // empty list. The stored backup is not read here.
                    AgendaUser = new List<Agenda>();
                }
            }
            return AgendaUser;
        }


        /// <summary>
        /// Fetches the activities of the current event under "atividadesEvento". Event resolution
        /// and the URL happen before the connectivity check, so they run even when offline.
        /// </summary>
        public async Task<IEnumerable<AtividadeDetails>> GetActivitiesAsync()
        {
            if (EventoAtual() == null || EventoAtual().codigoevento == 0)
            {
                if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                {
                    foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                    {
                        if (item.eventoatual)
                        {
                            eventoAtual = item;
                        }
                    }
                }
            }

            // The URL is fixed here. The backup rescan further down therefore cannot change which
            // event this request is for.
            var endpoint = $"{Constants.BaseEndpoint}atividades/codigoconvidado/{eventoAtual.codigoconvidado}/codigoevento/{eventoAtual.codigoevento}/tipoconvidado/{eventoAtual.tipoconvidado}/lang/pt";
            IEnumerable<AtividadeDetails> CurrentAtividades = new List<AtividadeDetails>();
            if (await serviceConnections.VerifyConnect())
            {
                try
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                    request.Headers.Add("Authorization", Constants.GetTokens());

                    var response = await client.SendAsync(request);
                    // Runs after the request has been sent. It unconditionally sets eventoAtual to
                    // the last backed-up event flagged eventoatual, which affects only later calls
                    // on this instance.
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // If "atividadesEvento" is missing, ToObject is called on null and throws.
                        // The catch then returns an empty list, and no backup is written.
                        CurrentAtividades = JObject.Parse(content)["atividadesEvento"].ToObject<IEnumerable<AtividadeDetails>>();
                        serviceBackup.WriteLastBackup(CurrentAtividades);
                    }
                }
                catch (Exception)
                {
                    CurrentAtividades = new List<AtividadeDetails>();
                }
            }
            return CurrentAtividades;
        }

        /// <summary>
        /// Posts an action (atv.Acao) for one activity of the current event and returns the
        /// server's "message" text. Any exception, such as a timeout, a body that is not JSON, or a
        /// missing "message", returns "ERRO".
        /// </summary>
        public async Task<string> PostActivitiesAsync(AtividadeDetails atv)
        {
            // Only the code is compared here. This method does not test eventoAtual for null the
            // way GetAgendaUserAsync does before it resolves the event.
            if (eventoAtual.codigoevento == 0)
            {
                if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                {
                    foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                    {
                        if (item.eventoatual)
                        {
                            eventoAtual = item;
                        }
                    }
                }
            }

            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                            new KeyValuePair<string, string>("acao", atv.Acao),
                            new KeyValuePair<string, string>("codigoevento", eventoAtual.codigoevento.ToString()),
                            new KeyValuePair<string, string>("codigoatividade", atv.CodigoAtividade.ToString()),
                            new KeyValuePair<string, string>("codigoconvidado", eventoAtual.codigoconvidado.ToString())
                        });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "atividades");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formcontent;

                // There is no status check. The body is parsed even for error responses, and only
                // a parse or lookup failure leads to "ERRO".
                HttpResponseMessage responseAPost = await client.SendAsync(request);
                string content = await responseAPost.Content.ReadAsStringAsync();

                var message = JObject.Parse(content)["message"];

                return message.ToString(); // strings are: OK, DUPLICADO
            }
            catch (Exception)
            {
                return "ERRO";
            }
        }

        /// <summary>
        /// Loads every event of the user with the bearer token from UserDetail, normalises display
        /// fields, sorts by end date, and reconciles the result with the backup. It returns an
        /// empty list when offline or on any exception.
        /// </summary>
        public async Task<IEnumerable<Eventos>> GetEventosAsync()
        {
            IEnumerable<Eventos> EventosUser = new List<Eventos>();

            if (await serviceConnections.VerifyConnect())
            {
                try
                {
                    // Reloads the login from backup when the in-memory token is missing. This
                    // covers a service built with the login constructor, whose UserDetail starts
                    // out empty.
                    if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                    {
                        UserDetail = serviceBackup.ReadLastBackup<Login>();
                    }

                    var request = new HttpRequestMessage(HttpMethod.Get, $"{Constants.BaseEndpoint}eventos/codigousuario/{UserDetail.codigousuario}");
                    request.Headers.Add("Authorization", "Bearer " + UserDetail.Token.ToString());

                    var response = await client.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // A missing "eventos" property yields null. The loop below copes with that
                        // through Enumerable.Empty, and the later steps check for null.
                        EventosUser = JObject.Parse(content)["eventos"]?.ToObject<IEnumerable<Eventos>>();

                        // Clears eventoatual on every event, so the backup written below has no
                        // current event flagged. Colours are normalised, for example "FF2D55"
                        // becomes "#FF2D55" and an empty value becomes "#000000". An empty logo
                        // becomes "no_evento.png".
                        foreach (var item in EventosUser ?? Enumerable.Empty<Eventos>())
                        {
                            if (item.eventoatual)
                            {
                                item.eventoatual = false;
                            }
                            if (String.IsNullOrEmpty(item.cortitulos))
                            {
                                item.cortitulos = "#000000";
                            }
                            if (!item.cortitulos.Contains("#"))
                            {
                                item.cortitulos = "#" + item.cortitulos;
                            }
                            if (String.IsNullOrEmpty(item.logotipo))
                            {
                                item.logotipo = "no_evento.png";
                            }
                        }

                        // OrderByDescending is lazy. The sort is re-run by each Count() call and
                        // again by WriteLastBackup, with the most recently ending event first.
                        EventosUser = EventosUser?.OrderByDescending(data => data.DataTermino);

                        // The backup is reconciled as follows. A non-empty result is written. An
                        // empty result is written when the backup is also empty, and otherwise as
                        // well, which replaces a non-empty backup. A null result returns the
                        // backup instead, when the backup has items.
                        var backup = serviceBackup.ReadLastBackup<Eventos>(true, string.Empty);
                        if (EventosUser != null && EventosUser.Count() > 0)
                        {
                            serviceBackup.WriteLastBackup(EventosUser);
                        }
                        else if (backup != null)
                        {
                            if (EventosUser != null && EventosUser.Count() <= 0 && backup.Count() <= 0)
                            {
                                serviceBackup.WriteLastBackup(EventosUser);
                            }
                            else if (EventosUser == null && backup.Count() > 0)
                            {
                                //se traz tudo nulo e tem backup, retorno o backup
                                return backup; //backup is OK
                            }
                            else if (EventosUser != null)
                            {
                                serviceBackup.WriteLastBackup(EventosUser);
                            }
                        }
                    }

                }
                catch (Exception)
                {
                    EventosUser = new List<Eventos>();
                }
            }
            return EventosUser;
        }

        /// <summary>
        /// Refreshes the current event's details from the server as a single object under
        /// "eventos". On failure or a non-success status it returns eventoAtual unchanged. It
        /// neither updates eventoAtual nor writes a backup.
        /// </summary>
        public async Task<Eventos> GetEventoAsync()
        {
            var Evento = eventoAtual;
            try
            {
                var endpoint = $"{Constants.BaseEndpoint}eventos/codigousuario/{eventoAtual.codigousuario}/codigoevento/{eventoAtual.codigoevento}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                request.Headers.Add("Authorization", Constants.GetTokens());


                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    Evento = JObject.Parse(content)["eventos"].ToObject<Eventos>();
                }

            }
            catch (Exception ex)
            {
            }
            return Evento;
        }

        /// <summary>
        /// Loads the "about" information of the current event from "sobre" with the bearer token. A
        /// missing property gives null, and that null is also written to backup. An exception
        /// returns a new empty InformacoesEvento.
        /// </summary>
        public async Task<InformacoesEvento> GetInformacaoEventosAsync()
        {
            InformacoesEvento Evento = new InformacoesEvento();

            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}eventos/codigoevento/{eventoAtual.codigoevento}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);

                // The token reload happens after the request object exists but before the header
                // is added, so a token restored from backup is used for this call.
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "Bearer " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    Evento = JObject.Parse(content)["sobre"]?.ToObject<InformacoesEvento>();

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(Evento);
                }
            }
            catch (Exception)
            {
                return new InformacoesEvento();
            }
            return Evento;
        }

        /// <summary>
        /// Loads arrival transport, departure transport and lodging for the current guest. A
        /// non-success status returns an empty Hospedagens without saving. Any exception returns
        /// the stored copy instead.
        /// </summary>
        public async Task<Hospedagens> GetDataHospedagemAsync()
        {
            Hospedagens HospedagemHub = new Hospedagens();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = Constants.BaseEndpoint + "hospedagem/codigoconvidado/" + eventoAtual.codigoconvidado;

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                request.Headers.Add("Authorization", Constants.GetTokens());


                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    // The reply is parsed once per section. If any of the three properties is
                    // missing, the token is null and HasValues throws, which sends the whole call
                    // to the backup path.
                    JToken isObjectDataChegada = JObject.Parse(content)["dataTransporteChegada"];
                    JToken isObjectDataSaida = JObject.Parse(content)["dataTransporteSaida"];
                    JToken isObjectHospedagem = JObject.Parse(content)["dataHospedagem"];

                    // HasValues is true only for an object or array with children. An empty {} or
                    // a scalar such as false leaves that section of HospedagemHub unset.
                    if (isObjectDataChegada.HasValues)
                    {
                        HospedagemHub.DataTransporteChegada = isObjectDataChegada.ToObject<Datatransporte>();
                    }

                    if (isObjectDataSaida.HasValues)
                    {
                        HospedagemHub.DataTransporteSaida = isObjectDataSaida.ToObject<Datatransporte>();
                    }

                    if (isObjectHospedagem.HasValues)
                    {
                        HospedagemHub.DataHospedagem = isObjectHospedagem.ToObject<Datahospedagem>();
                    }

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(HospedagemHub);
                }
            }
            catch (Exception)
            {
                HospedagemHub = serviceBackup.ReadLastBackup<Hospedagens>(); // hospedagem Backup offline lido.
            }
            return HospedagemHub;
        }

        /// <summary>
        /// Loads the list of guests of the current event under "dataConvidados". Authorization uses
        /// the uppercase "BEARER " prefix with UserDetail.Token. Any failure returns an empty list.
        /// </summary>
        public async Task<IEnumerable<Participantes>> GetParticipantesAsync()
        {
            IEnumerable<Participantes> ParticipanteUser = new List<Participantes>();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}convidados/codigoevento/{eventoAtual.codigoevento}/codigoconvidado/{eventoAtual.codigoconvidado}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);

                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    ParticipanteUser = JObject.Parse(content)["dataConvidados"].ToObject<IEnumerable<Participantes>>();

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(ParticipanteUser);
                }
            }
            catch (Exception)
            {
                ParticipanteUser = new List<Participantes>();
            }
            return ParticipanteUser;
        }

        /// <summary>
        /// Loads the guest report of the current event from "dataRelatorio". The backup key is the
        /// event code as a string, so each event keeps its own stored report.
        /// </summary>
        public async Task<Models.ReportModelGustsResult> GetReportGuestsAsync()
        {
            Models.ReportModelGustsResult ReportGuests = new Models.ReportModelGustsResult();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}convidados/codigoevento/{eventoAtual.codigoevento}/reportGuests/true";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);

                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    ReportGuests = JObject.Parse(content)["dataRelatorio"].ToObject<Models.ReportModelGustsResult>();

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(ReportGuests, eventoAtual.codigoevento.ToString());
                }
            }
            catch (Exception)
            {
                ReportGuests = new Models.ReportModelGustsResult();
            }
            return ReportGuests;
        }

        /// <summary>
        /// Loads the current guest's own record. The codigoconvidadoview segment repeats the
        /// guest's own code, and the same "dataConvidados" property is read here as a single
        /// AppUserModel.
        /// </summary>
        public async Task<AppUserModel> GetParticipantesUsuarioAsync()
        {
            AppUserModel ParticipanteUser = new AppUserModel();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}convidados/codigoevento/{eventoAtual.codigoevento}/codigoconvidado/{eventoAtual.codigoconvidado}/codigoconvidadoview/{eventoAtual.codigoconvidado}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);

                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    ParticipanteUser = JObject.Parse(content)["dataConvidados"].ToObject<AppUserModel>();

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(ParticipanteUser);
                }
            }
            catch (Exception)
            {
                ParticipanteUser = new AppUserModel();
            }
            return ParticipanteUser;
        }

        /// <summary>
        /// Loads the event's sponsors grouped by the server (agrupar/1) under "patrocinadores". The
        /// request and response are disposed by using blocks. Any failure returns an empty list.
        /// </summary>
        public async Task<IEnumerable<PatrocinadoresAgrupados>> GetPatrocinadoresAgrupadosAsync()
        {
            IEnumerable<PatrocinadoresAgrupados> patrocinadores = new List<PatrocinadoresAgrupados>();
            try
            {
                // Unlike most siblings, this check also covers a null eventoAtual before the
                // backup lookup.
                if (eventoAtual == null || eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                // The URL uses tipoevento as well as codigoevento from the current event.
                var endpoint = $"{Constants.BaseEndpoint}patrocinadores/tipoevento/{eventoAtual.tipoevento}/codigoevento/{eventoAtual.codigoevento}/agrupar/1";

                using (var request = new HttpRequestMessage(HttpMethod.Get, endpoint))
                {
                    request.Headers.Add("Authorization", Constants.GetTokens());

                    using (var response = await client.SendAsync(request))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            patrocinadores = JObject.Parse(content)["patrocinadores"].ToObject<IEnumerable<PatrocinadoresAgrupados>>();

                            // Salva backup offline
                            serviceBackup.WriteLastBackup(patrocinadores);
                        }
                    }
                }

            }
            catch (Exception)
            {
                patrocinadores = new List<PatrocinadoresAgrupados>();
            }
            return patrocinadores;
        }

        /// <summary>
        /// Loads the description of one sponsorship quota of the current event. The backup has no
        /// extra key, so the last sponsor fetched replaces the previous one. Any failure returns an
        /// empty Cota.
        /// </summary>
        public async Task<Cota> GetPatrocinadorAsync(int codigoCotaEve)
        {
            Cota patrocinadordescricao = new Cota();
            try
            {

                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}patrocinadores/codigoevento/{eventoAtual.codigoevento}/codigocota/{codigoCotaEve}";

                using (var request = new HttpRequestMessage(HttpMethod.Get, endpoint))
                {
                    request.Headers.Add("Authorization", Constants.GetTokens());

                    using (var response = await client.SendAsync(request))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            patrocinadordescricao = JObject.Parse(content)["patrocinador"].ToObject<Cota>();

                            // Salva backup offline
                            serviceBackup.WriteLastBackup(patrocinadordescricao);
                        }
                    }
                }

            }
            catch (Exception)
            {
                patrocinadordescricao = new Cota();
            }
            return patrocinadordescricao;
        }

        /// <summary>
        /// Loads the stands of the current event. The server may send "data" as a boolean instead
        /// of a list, and in that case an empty list comes back and no backup is written.
        /// </summary>
        public async Task<IEnumerable<StandsModel>> GetStandsAsync()
        {
            IEnumerable<StandsModel> StandsList = new List<StandsModel>();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}stands/codigoconvidado/{eventoAtual.codigoconvidado}/codigoevento/{eventoAtual.codigoevento}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                request.Headers.Add("Authorization", Constants.GetTokens());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Turns a null logo flag into false before parsing. The text must match
                    // exactly with no space after the colon; otherwise the null stays in the JSON.
                    content = content.Replace("logotipopatrocinador\":null", "logotipopatrocinador\":false");
                    // ToObject<object> on a JSON boolean yields a bool. For example,
                    // {"data":false} skips the list conversion, while an array goes on to
                    // StandsModel.
                    if (JObject.Parse(content)["data"].ToObject<object>().GetType() != typeof(bool))
                    {
                        StandsList = JObject.Parse(content)["data"].ToObject<IEnumerable<StandsModel>>();

                        // Salva backup offline
                        serviceBackup.WriteLastBackup(StandsList);
                    }
                }
            }
            catch (Exception)
            {
                StandsList = new List<StandsModel>();
            }
            return StandsList;
        }

        /// <summary>
        /// Posts the guest code and the urlempresa argument as codigocota to "stands". It returns
        /// the server's "message" text, or an empty string on any exception.
        /// </summary>
        public async Task<string> PostStandsAsync(string urlempresa)
        {
            string result = string.Empty;
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var formcontent = new FormUrlEncodedContent(new[]
                {
                            new KeyValuePair<string, string>("codigoconvidado", eventoAtual.codigoconvidado.ToString()),
                            new KeyValuePair<string, string>("codigocota", urlempresa)
                        });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "stands");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formcontent;

                HttpResponseMessage responseAPost = await client.SendAsync(request);
                string content = await responseAPost.Content.ReadAsStringAsync();
                var posted = JObject.Parse(content)["message"];
                result = posted.ToString();
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// Loads articles of the current event, filtered by the cases path segment. With the
        /// default "", the URL ends in "/case/". Results are stored under the cases key, and on any
        /// exception the stored copy for that same key is returned.
        /// </summary>
        public async Task<IEnumerable<DataMateria>> GetCasesSucessoAsync(string cases = "")
        {
            IEnumerable<DataMateria> BackupList = new ObservableCollection<DataMateria>();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }
                var endpoint = $"{Constants.BaseEndpoint}materias/codigoevento/{eventoAtual.codigoevento}/case/{cases}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                request.Headers.Add("Authorization", Constants.GetTokens());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var csucesso = JObject.Parse(content)["dataMaterias"];

                    BackupList = csucesso.ToObject<IEnumerable<DataMateria>>();

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(BackupList, cases);
                }
            }
            catch (Exception ex)
            {
                BackupList = serviceBackup.ReadLastBackup<DataMateria>(true, cases);
            }
            return BackupList;
        }

        /// <summary>
        /// Loads the voting awards of the current event. It reads the whole reply as a dictionary
        /// from award key to Votacoes. Exceptions are swallowed and return the model as it stands.
        /// </summary>
        public async Task<PremiosVotacoes> GetPremiosVotacoesAsync()
        {
            var PremiosVotacoes = new PremiosVotacoes();

            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}votacoes/codigousuario/{eventoAtual.codigousuario}/codigoevento/{eventoAtual.codigoevento}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                // The token reload above only refreshes UserDetail. This request's header comes
                // from Constants.GetTokens().
                request.Headers.Add("Authorization", Constants.GetTokens());


                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(content))
                    {
                        // The JSON root itself is the dictionary. Each top-level property name,
                        // such as "dataPremiacaoEmpresaDestaque", becomes a key.
                        PremiosVotacoes.VotacoesLista = JObject.Parse(content).ToObject<Dictionary<string, Votacoes>>();

                        //REMOVO EVENTOS QUE NAO TÊM ESSE PRÊMIO
                        if ((eventoAtual.tipoconvidado == 1010) || (eventoAtual.tipoconvidado == 1137)
                        || (eventoAtual.tipoconvidado == 1510) || (eventoAtual.tipoconvidado == 1511)
                        || (eventoAtual.tipoconvidado == 1593) || (eventoAtual.tipoconvidado == 1594) || (eventoAtual.tipoconvidado == 1732))
                            PremiosVotacoes.VotacoesLista.Remove("dataPremiacaoEmpresaDestaque");
                    }

                    // Runs for any successful status, even when the body was empty, so the stored
                    // copy may hold an empty VotacoesLista.
                    serviceBackup.WriteLastBackup(PremiosVotacoes);
                }

            }
            catch (Exception ex)
            {
            }
            return PremiosVotacoes;
        }

        /// <summary>
        /// Sends a vote for one award. The kind of the first candidate decides which code of each
        /// candidate is sent. On any exception, including an empty list, it returns status false
        /// with a connection message.
        /// </summary>
        public async Task<VotacaoRestReturn> PostVotacaoAsync(int codigopremiacao, List<Concorrente> candidatos)
        {
            VotacaoRestReturn votacao = new VotacaoRestReturn();
            Dictionary<string, string> postdados = new Dictionary<string, string>();
            IEnumerable<int> codigoconvidado = null;
            try
            {
                // If the first candidate has a nomepessoa, codigoconvidado is used; otherwise a
                // titulomateria means codigocase; otherwise a nomeempresa means codigocotaeve. For
                // example, two people with codes 10 and 20 produce opcao "10,20".
                if(!string.IsNullOrEmpty(candidatos.First().nomepessoa))
                {
                    codigoconvidado = candidatos.Select(p => p.codigoconvidado);
                }
                else if(!string.IsNullOrEmpty(candidatos.First().titulomateria))
                {
                    codigoconvidado = candidatos.Select(p => p.codigocase);
                }
                else if(!string.IsNullOrEmpty(candidatos.First().nomeempresa))
                {
                    codigoconvidado = candidatos.Select(p => p.codigocotaeve);
                }
                postdados.Add("codigopremiacao", codigopremiacao.ToString());
                postdados.Add("opcao", String.Join(",", codigoconvidado)); // codigocase ou codigoconvidado cota
                // categoriavoto is taken from the first candidate only, so every candidate in one
                // call shares that category.
                postdados.Add("categoriavoto", candidatos.First().categoriavoto.ToString());

                var formContent = new FormUrlEncodedContent(postdados);
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "votacoes");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formContent;
                HttpResponseMessage responseVotacao = await client.SendAsync(request);
                string content2 = await responseVotacao.Content.ReadAsStringAsync();

                JToken isObject = JObject.Parse(content2);
                // The whole reply is mapped to VotacaoRestReturn, with its message and status,
                // regardless of the HTTP status code.
                votacao = isObject.ToObject<VotacaoRestReturn>();
            }
            catch (Exception)
            {
                votacao.message = "Não foi possivel registrar o voto! Verifique sua conexão e tente novamente mais tarde.";
                votacao.status = false;
            }
            return votacao;
        }

        /// <summary>
        /// Loads the satisfaction survey for the current guest. A reply of exactly {"data":false}
        /// means no survey and returns the empty model without saving. Exceptions are swallowed.
        /// </summary>
        public async Task<SatisfacaoModel> GetSatisfacaoAsync()
        {
            SatisfacaoModel ListaSatisfacao = new SatisfacaoModel();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true, string.Empty) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true, string.Empty))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}pesquisa/codigoconvidado/{eventoAtual.codigoconvidado}/codigoevento/{eventoAtual.codigoevento}/tipoconvidado/{eventoAtual.tipoconvidado}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", Constants.GetTokens());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // This is a whole-string comparison, so any extra whitespace in the reply
                    // sends it on to the normal parse path.
                    if (content == "{\"data\":false}")
                    {
                        return ListaSatisfacao;
                    }

                    ListaSatisfacao = JObject.Parse(content)["data"].ToObject<SatisfacaoModel>();

                    serviceBackup.WriteLastBackup(ListaSatisfacao);
                }

            }
            catch (Exception)
            {
            }
            return ListaSatisfacao;
        }

        /// <summary>
        /// Posts survey answers and returns the raw response body. A dictionary with two or fewer
        /// entries is rejected before any request is made.
        /// </summary>
        public async Task<string> PostSatisfacaoAsync(Dictionary<string, string> respostas)
        {
            if (respostas.Count <= 2)
            {
                return "Verifique suas respostas, não é possível enviar a pesquisa em branco.";
            }

            string result;
            try
            {
                // Adds to the caller's dictionary. If that dictionary already holds
                // codigoconvidado, Add throws and the offline message is returned.
                respostas.Add("codigoconvidado", eventoAtual.codigoconvidado.ToString());
                var formContent = new FormUrlEncodedContent(respostas);
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "pesquisa");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formContent;

                var response = await client.SendAsync(request);
                // The body is returned as is. The existing comment shows its success shape, and
                // there is no status check.
                result = await response.Content.ReadAsStringAsync(); // {"message":"Pesquisa salva com sucesso."} 
            }
            catch (Exception)
            {
                result = "Verifique sua conexão com a internet, não é possivel registrar as respostas da pesquisa no modo off-line.";
            }

            return result;
        }

        /// <summary>
        /// Loads the fraternity ranking from a fixed path. A local lastupgradeDate is stamped on
        /// success. On any exception it returns the stored copy, or a new Fraterno when there is
        /// none.
        /// </summary>
        public async Task<Fraterno> GetFraternoUserRankingAsync()
        {
            Fraterno FraternoAtual = new Fraterno();
            try
            {
                var endpoint = Constants.BaseEndpoint + "fraterno/placeholder/1";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                request.Headers.Add("Authorization", Constants.GetTokens());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    JToken isObject = JObject.Parse(content);
                    FraternoAtual = isObject.ToObject<Fraterno>();
                    FraternoAtual.lastupgradeDate = DateTimeOffset.Now;

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(FraternoAtual);
                }
            }
            catch (Exception ex)
            {
                FraternoAtual = serviceBackup.ReadLastBackup<Fraterno>();
                if (FraternoAtual == null)
                {
                    FraternoAtual = new Fraterno();
                }
            }
            return FraternoAtual;
        }
        #endregion REQUESTS

        #region LOGIN REQUEST
        /// <summary>
        /// Logs in with email and password. The email is lowercased with invariant culture.
        /// EnsureSuccessStatusCode throws on an error status, and that exception goes to the caller
        /// because this method has no catch.
        /// </summary>
        public async Task<Login> PostLoginAsync(string Email, string Password)
        {
            var formcontent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("emailUsuario", Email.ToLowerInvariant()),
                new KeyValuePair<string, string>("senhaUsuario", Password)
            });
            var response = await client.PostAsync(Constants.BaseEndpoint + "login", formcontent);
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync();
            // The JSON root is mapped straight onto Login and stored. Other methods later reload
            // it into UserDetail when their token is empty.
            var loginUser = JObject.Parse(content).ToObject<Login>();

            serviceBackup.WriteLastBackup(loginUser);
            return loginUser;
        }
        #endregion

        #region AUTH SMS
        /// <summary>
        /// Requests an access token from the SMS service with client credentials. It returns the
        /// parsed reply whatever the HTTP status, or null on any exception.
        /// </summary>
        public async Task<SMSModel> GetTokenSMSAsync()
        {
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("client_id", "YOUR_SMS_CLIENT_ID"),
                    new KeyValuePair<string, string>("client_secret", "YOUR_SMS_CLIENT_SECRET")
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.SMS_ENDPOINT + "/request_token");
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();
                var retErro = JObject.Parse(content).ToObject<SMSModel>();

                return retErro;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region SMS request
        /// <summary>
        /// Gets a fresh SMS token on every call, then sends one text message with it. It returns
        /// the parsed send result and stores it. It returns null when no token is available or when
        /// anything throws, including a null token reply.
        /// </summary>
        public async Task<SendSMSModel> PostSMSAsync(string numeroSMS, string msg)
        {
            try
            {
                var returnDataSMS = await GetTokenSMSAsync();
                if (!string.IsNullOrEmpty(returnDataSMS.access_token))
                {
                    var formcontent = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("origem", "5500900000000"),
                        new KeyValuePair<string, string>("destino", numeroSMS),
                        new KeyValuePair<string, string>("texto", msg),
                        new KeyValuePair<string, string>("tipo", "texto"),
                        new KeyValuePair<string, string>("format", "json"),
                        new KeyValuePair<string, string>("access_token", returnDataSMS.access_token)
                    });
                    var request = new HttpRequestMessage(HttpMethod.Post, Constants.SMS_ENDPOINT + "/sms/send");
                    request.Content = formcontent;
                    var response = await client.SendAsync(request);
                    var content = await response.Content.ReadAsStringAsync();

                    SendSMSModel sendSMS = JObject.Parse(content).ToObject<SendSMSModel>();

                    serviceBackup.WriteLastBackup(sendSMS);
                    return sendSMS;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region LOGIN USER SMS
        /// <summary>
        /// Starts login by phone. The server returns the user data and an access code, the code is
        /// sent to the phone by SMS, and the login and user data are stored. On failure it returns
        /// an empty SMSUserModel.
        /// </summary>
        public async Task<SMSUserModel> PostUserSMS(string telefone)
        {
            SMSUserModel MeusDados = new SMSUserModel();
            DadosPessoais dados = new DadosPessoais();

            try
            {
                // Keeps only the digits, so "(11) 98765-4321" becomes "11987654321". That digit
                // string is both posted and used as the SMS destination.
                string result = Regex.Replace(telefone, @"[^\d]", "");
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("telefone", result)
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "Loginsms/");
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    // Turns nulls in these numeric fields into 0 so the reply maps onto the model.
                    // The match is exact text, so a space after the colon leaves the null in
                    // place.
                    content = content.Replace("\"numerologradouro\":null", "\"numerologradouro\":0");
                    content = content.Replace("\"segmentoempresa\":null", "\"segmentoempresa\":0");
                    content = content.Replace("\"nivelcargousuario\":null", "\"nivelcargousuario\":0");
                    content = content.Replace("\"estadologradouro\":null", "\"estadologradouro\":0");
                    content = content.Replace("\"tipousuario\":null", "\"tipousuario\":0");

                    MeusDados = JObject.Parse(content)["dataUser"].ToObject<SMSUserModel>();

                    // The login keeps the email and user code from dados. The access token is
                    // stored with any double quotes removed.
                    Login login = new Login()
                    {
                        emailusuario = MeusDados.dados.emailusuario,
                        codigousuario = MeusDados.dados.codigousuario,
                        Token = MeusDados.access_token.Replace("\"", ""),
                        datalogin = DateTime.Now,
                    };

#pragma warning disable CS0618 // O tipo ou membro é obsoleto
                    await PostSMSAsync(result.Trim(), "Código de acesso fenbeLia: " + MeusDados.codigo.ToString());
#pragma warning restore CS0618 // O tipo ou membro é obsoleto
                    serviceBackup.WriteLastBackup(login);
                    serviceBackup.WriteLastBackup(MeusDados);
                }
            }
            catch (Exception)
            {
            }
            return MeusDados;
        }
        #endregion

        #region LOGIN USER QRCODE
        /// <summary>
        /// Logs in with a QR code, given either as a bare code or as a URL whose last path segment
        /// is the code. A leading "D" marks the development host. On success the login is stored
        /// and BaseEndpoint is switched to the host that answered.
        /// </summary>
        public async Task<Login> PostUserQR(string url)
        {
            Login login = new Login();
            var endpointLOGIN = Constants?.BaseEndpoint;
            try
            {
                string codigoconvidado = url;
                bool isNumeric = int.TryParse(codigoconvidado.Replace("D", ""), out _);
                bool isDesenv = codigoconvidado.ToUpper().Contains("D") & isNumeric;

                if (isDesenv)
                {
                    codigoconvidado = codigoconvidado.Replace("D", "");
                    if (!endpointLOGIN.Contains("desenv"))
                    {
                        endpointLOGIN = endpointLOGIN.Replace("https://", "https://desenv.");
                    }
                    // The push-notification host is cleared as soon as a development code is seen,
                    // even if the login request fails later on.
                    Constants.HubApifenbeLia = string.Empty;
                }

                if (!isNumeric)
                {
                    codigoconvidado = codigoconvidado.Split('/').LastOrDefault();
                }

                if (client == null)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(endpointLOGIN))
                {
                    return null;
                }

                // Cancels every request still pending on the shared client, including ones started
                // by other methods of this instance.
                client.CancelPendingRequests();
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("qrcode", codigoconvidado)
                });
                var request = new HttpRequestMessage(HttpMethod.Post, $"{endpointLOGIN}loginqr/");
                request.Content = formcontent;
                var response = await client.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {

                    var content = await response.Content.ReadAsStringAsync();

                    // The login object is nested under "message". The development tag is appended
                    // to the name so screens can show which host is in use.
                    login = JObject.Parse(content)["message"].ToObject<Login>();

                    if (isDesenv)
                    {
                        login.nome += " (Ambiente de Desenvolvimento)";
                    }

                    serviceBackup.WriteLastBackup(login);

                    // Define EndPoint que a resposta da chamada atual deve ser processada
                    Constants.BaseEndpoint = endpointLOGIN;

                }
                else
                {
                    Constants.BaseEndpoint = Constants.UrlBaseDefault;
                }

            }
            catch (Exception)
            {
            }
            return login;
        }
        #endregion

        #region MY INFOS REQUESTS
        /// <summary>
        /// Loads the user's personal data. When the stored login has codigousuario 0, it builds the
        /// data locally from the login instead of calling the server. On an exception it returns
        /// the stored copy.
        /// </summary>
        public async Task<DadosPessoais> GetDadosPessoaisAsync()
        {
            DadosPessoais MeusDados = new DadosPessoais();

            var login = serviceBackup.ReadLastBackup<Login>();

            // With code 0, the name and badge name come from the stored login, with fixed
            // tipoconvidado and card colours. The result is stored and returned without a request.
            if (login.codigousuario == 0) // Fake Login
            {
                MeusDados.nomeusuario = login.nome;
                MeusDados.nomecracha = login.apelido;
                MeusDados.tipoconvidado = "cxo";
                MeusDados.cartaocor = "FF2D55,FFFFFF";
                serviceBackup.WriteLastBackup(MeusDados); // userdata file
                return MeusDados;
            }

            try
            {
                var endpoint = $"{Constants.BaseEndpoint}meus-dados/codigousuario/{login.codigousuario}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                request.Headers.Add("Authorization", Constants.GetTokens());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    MeusDados = JObject.Parse(content)["dataUsuario"].ToObject<DadosPessoais>();

                    // Appends the same development tag that PostUserQR adds, detected by "DESENV"
                    // anywhere in the base endpoint, whatever its case.
                    if (Constants.BaseEndpoint.ToUpper().Contains("DESENV"))
                    {
                        MeusDados.nomeusuario += " (Ambiente de Desenvolvimento)";
                    }

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(MeusDados); // userdata file
                }
            }
            catch (Exception ex)
            {
                MeusDados = serviceBackup.ReadLastBackup<DadosPessoais>(); // userdata file
            }
            return MeusDados;
        }
        /// <summary>
        /// The current event, shared by every event-scoped request. Methods resolve it from backup
        /// when it is unset or its code is 0, and several of them reassign it as a side effect.
        /// </summary>
        public Eventos eventoAtual { get; set; }


        /// <summary>
        /// Returns the same object as the eventoAtual property. GetAgendaUserAsync and
        /// GetActivitiesAsync use it in their null and zero checks.
        /// </summary>
        public Eventos EventoAtual()
        {
            return eventoAtual;
        }


        /// <summary>
        /// Updates profile fields with a multipart POST and returns true only when the reply
        /// contains "SUCESSO", ignoring case. The nickname and image are only added when
        /// codigopessoa is not 0.
        /// </summary>
        public async Task<bool> PostMeusDadosAsync(string cartaocor = "", int codigopessoa = 0, Stream img = null, string celularusuario = "", string apelidopessoa = "")
        {
            Dictionary<string, string> postdados = new Dictionary<string, string>();
            if (codigopessoa != 0)
            {
                postdados.Add("codigopessoa", codigopessoa.ToString());
                if (!string.IsNullOrEmpty(apelidopessoa))
                {
                    postdados.Add("apelidopessoa", apelidopessoa);
                }

                if (img != null)
                {
                    byte[] bytes;
                    using (var ms = new MemoryStream())
                    {
                        await img.CopyToAsync(ms);
                        // Copies the whole stream into memory and sends it as a base64 text field,
                        // not as a file part.
                        bytes = ms.ToArray();
                    }

                    var base64 = Convert.ToBase64String(bytes);
                    postdados.Add("img", base64);
                }
            }
            if (!string.IsNullOrEmpty(cartaocor))
            {
                // The colour is sent without '#', so "#FF2D55" is posted as "FF2D55".
                postdados.Add("cartaocor", cartaocor.Replace("#", ""));
            }
            if (!string.IsNullOrEmpty(celularusuario))
            {
                postdados.Add("celularusuario", celularusuario);
            }
            // When none of the optional values was given, it returns false before building any
            // request.
            if (string.IsNullOrEmpty(apelidopessoa) && (img == null) && string.IsNullOrEmpty(cartaocor) && string.IsNullOrEmpty(celularusuario)) // todos vazios
            {
                return false;
            }
            try
            {
                using (var formcontent = new MultipartFormDataContent())
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
                {
                    foreach (KeyValuePair<string, string> p in postdados)
                    {
                        formcontent.Add(new StringContent(p.Value), p.Key);
                    }

                    var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "meus-dados");
                    request.Headers.Add("Authorization", Constants.GetTokens());
                    request.Content = formcontent;
                    var response = await client.SendAsync(request);
                    string content = await response.Content.ReadAsStringAsync();
                    if (content.ToUpper().Contains("SUCESSO"))
                        return true;
                }

            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Asks the server to send a password-recovery email. No Authorization header is sent. It
        /// returns true only when the reply contains "SUCESSO" and the email argument was not
        /// empty.
        /// </summary>
        public async Task<bool> PostRecoveryEmail(string emailUsuario)
        {
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("emailusuario", emailUsuario)
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "senha");
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                if (content.ToUpper().Contains("SUCESSO") && !string.IsNullOrEmpty(emailUsuario))
                    return true;
                else return false;

            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion


        #region ENSALAMENTO GET
        /// <summary>
        /// Método para listar o ensalamento
        /// </summary>
        public async Task<IEnumerable<Ensalamento>> GetEnsalamentoAsync()
        {
            // Loads the room assignments for the current guest, read from the "agenda" property.
            // The local time zone is sent the same way as for the agenda. Exceptions are swallowed
            // and return the collection as it stands.
            IEnumerable<Ensalamento> EnsalamentoLista = new ObservableCollection<Ensalamento>();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}ensalamento/codigoeventoeve/{eventoAtual.codigoevento}/tipoconvidado/{eventoAtual.tipoconvidado}/codigoconvidado/{eventoAtual.codigoconvidado}/timezone/" + Uri.EscapeDataString(TimeZoneInfo.Local.Id);

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);

                request.Headers.Add("Authorization", Constants.GetTokens());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var ensalamento = JObject.Parse(content)["agenda"];

                    EnsalamentoLista = ensalamento.ToObject<IEnumerable<Ensalamento>>();

                    serviceBackup.WriteLastBackup(EnsalamentoLista);
                }

            }
            catch (Exception ex)
            {
            }
            return EnsalamentoLista;
        }

        #endregion

        #region MESSAGES
        /// <summary>
        /// Removes one message from the user's list through the "notification" endpoint. The form
        /// field names choose the action, and no Authorization header is sent. Success means the
        /// reply contains "SUCESSO".
        /// </summary>
        public async Task<bool> PostRemoveNotificationFromMyList(string IdMsg)
        {
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("idremoveuser", UserDetail.codigousuario.ToString()),
                    new KeyValuePair<string, string>("idremovemsg", IdMsg)
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "notification");
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                if (content.ToUpper().Contains("SUCESSO"))
                    return true;
                else return false;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks one message through the same "notification" endpoint as removal, told apart only
        /// by the idmarkupuser and idmsgmarkup field names.
        /// </summary>
        public async Task<bool> PostMarkupNotificationFromMyList(string IdMsg)
        {
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("idmarkupuser", UserDetail.codigousuario.ToString()),
                    new KeyValuePair<string, string>("idmsgmarkup", IdMsg)
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "notification");
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                if (content.ToUpper().Contains("SUCESSO"))
                    return true;
                else return false;

            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Loads the user's messages. A non-success status returns an empty collection, while an
        /// exception returns null, so callers must handle both.
        /// </summary>
        public async Task<IEnumerable<NotificationsModel>> GetMyMessagesAsync()
        {
            IEnumerable<NotificationsModel> NotificacaoLista = new ObservableCollection<NotificationsModel>();
            string codigousuariotemp = "";
            // Users without a user code are identified by guest code instead. For example,
            // codigoconvidado 4321 is sent as iduser "0-4321".
            if (UserDetail.codigousuario == 0)
            {
                codigousuariotemp = "0-" + UserDetail.codigoconvidado.ToString(); // 0-999999
            }
            else
            {
                codigousuariotemp = UserDetail.codigousuario.ToString();
            }
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("mymessage", "true"),
                    new KeyValuePair<string, string>("iduser", codigousuariotemp)
                });

                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "notification");
                request.Content = formcontent;
                HttpResponseMessage response = await client.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    NotificacaoLista = JObject.Parse(content)["message"].ToObject<IEnumerable<NotificationsModel>>();

                    serviceBackup.WriteLastBackup(NotificacaoLista);
                }
            }
            catch (Exception ex)
            {
                NotificacaoLista = null;
            }
            return NotificacaoLista;
        }
        #endregion

        #region NOTIFICATIONS CONFIGS PANEL SETTINGS
        /// <summary>
        /// Registers a push token for a user. A CodigoUsuario of "0" returns true without sending
        /// anything. A non-success status or any exception returns false.
        /// </summary>
        public async Task<bool> InsertNotificationBaseAsync(string tokenAzure, string CodigoUsuario)
        {
            try
            {
                if (CodigoUsuario != "0")
                {
                    using (new System.Net.Http.HttpClient())
                    {
                        var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "notification");
                        request.Headers.Add("Authorization", Constants.GetTokens());

                        try
                        {
                            var formcontent = new FormUrlEncodedContent(new[]
                            {
                                new KeyValuePair<string, string>("idsuserkey", CodigoUsuario),
                                new KeyValuePair<string, string>("tokenazure", tokenAzure)
                            });

                            request.Content = formcontent;

                            var response = await client.SendAsync(request);
                            string content = await response.Content.ReadAsStringAsync();
                            // The body is read before the status check, so an error status still
                            // consumes the reply before the exception turns it into false.
                            response.EnsureSuccessStatusCode();
                        }
                        catch (Exception ex)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Unregisters a push token by posting the same fields as registration plus remove=OK.
        /// There is no Authorization header and no zero-code shortcut.
        /// </summary>
        public async Task<bool> RemoveUserNotificationBaseAsync(string tokenAzure, string CodigoUsuario)
        {
            try
            {
                using (new System.Net.Http.HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "notification");

                    try
                    {
                        var formcontent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("idsuserkey", CodigoUsuario),
                            new KeyValuePair<string, string>("tokenazure", tokenAzure),
                            new KeyValuePair<string, string>("remove", "OK")
                        });

                        request.Content = formcontent;

                        var response = await client.SendAsync(request);
                        string content = await response.Content.ReadAsStringAsync();
                        response.EnsureSuccessStatusCode();
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Saves the four notification preferences for UserDetail's user. It returns the server's
        /// "message" string, or a text prefixed "ERRO NOTIFICACAO CONFIGS: " with the exception
        /// message on failure.
        /// </summary>
        public async Task<string> UpdateNotificationConfigsAsync(NotificationsConfigs notifyConfig)
        {
            try
            {
                using (new System.Net.Http.HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "notification");

                    var formcontent = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("receivednotificationsaccept", notifyConfig.receivednotificationsaccept.ToString()),
                        new KeyValuePair<string, string>("warningseventaccept", notifyConfig.warningseventaccept.ToString()),
                        new KeyValuePair<string, string>("exchangecardaccept", notifyConfig.exchangecardaccept.ToString()),
                        new KeyValuePair<string, string>("exchangemessagesaccept", notifyConfig.exchangemessagesaccept.ToString()),
                        new KeyValuePair<string, string>("iduser", UserDetail.codigousuario.ToString())
                    });

                    request.Content = formcontent;

                    var response = await client.SendAsync(request);
                    string content = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();

                    return JObject.Parse(content)["message"].ToObject<string>();
                }
            }
            catch (Exception ex)
            {
                return "ERRO NOTIFICACAO CONFIGS: " + ex.Message;
            }
        }

        /// <summary>
        /// Creates default notification settings for UserDetail's user with the
        /// isNewUserNotification flag. It returns the server's message or "ERRO".
        /// </summary>
        public async Task<string> InsertNotificationConfigsAsync()
        {
            try
            {
                using (new System.Net.Http.HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "notification");

                    var formcontent = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("iduser", UserDetail.codigousuario.ToString()),
                        new KeyValuePair<string, string>("isNewUserNotification", "true")
                    });

                    request.Content = formcontent;

                    var response = await client.SendAsync(request);
                    string content = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();

                    return JObject.Parse(content)["message"].ToObject<string>();
                }
            }
            catch (Exception ex)
            {
                return "ERRO";
            }
        }

        /// <summary>
        /// Reads the notification settings. On any failure it returns the stored
        /// NotificationsConfigs, but this method never writes that backup itself.
        /// </summary>
        public async Task<NotificationsConfigs> GetNotificationConfigsAsync()
        {
            try
            {
                using (new System.Net.Http.HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "notification");

                    var formcontent = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("isGetNotificationsConfig", "true"),
                        new KeyValuePair<string, string>("iduser", UserDetail.codigousuario.ToString())
                    });

                    request.Content = formcontent;

                    var response = await client.SendAsync(request);
                    string content = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();

                    return JObject.Parse(content)["message"].ToObject<NotificationsConfigs>();
                }
            }
            catch (Exception ex)
            {
                return serviceBackup.ReadLastBackup<NotificationsConfigs>();
            }
        }
        #endregion


        #region PANEL SETTINGS
        /// <summary>
        /// Saves the user's contact-sharing choices to "configapp". The choices are stored locally
        /// only after the server returns a success status. The string result is the raw reply,
        /// "ERRO DADOS DO USUARIO" when no login is available, or "ERRO".
        /// </summary>
        public async Task<string> InsertAcceptsContactUserAsync(AcceptContactUser actualacceptUser)
        {
            try
            {
                var endpoint = $"{Constants.BaseEndpoint}configapp";

                var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                if (UserDetail == null)
                {
                    return "ERRO DADOS DO USUARIO";
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("insertconfigexchangecard", "true"),
                    new KeyValuePair<string, string>("codigousuario", UserDetail.codigousuario.ToString()),
                    new KeyValuePair<string, string>("emailaccept", actualacceptUser.emailaccept.ToString()),
                    new KeyValuePair<string, string>("phoneaccept", actualacceptUser.phoneaccept.ToString()),
                    new KeyValuePair<string, string>("exchangecardaccept", actualacceptUser.exchangecardaccept.ToString()),
                });
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();

                serviceBackup.WriteLastBackup(actualacceptUser);

                return result;
            }
            catch (Exception ex)
            {
                return "ERRO";
            }
        }

        /// <summary>
        /// Records the user's consent to the guest report for the current event. It sends the
        /// device's IPv4 addresses and a device description built from DeviceInfo model and
        /// platform, and returns the raw reply or an error string.
        /// </summary>
        public async Task<string> InsertReportGuestsOptInAsync()
        {
            try
            {
                string ipAdresses = string.Empty;

                foreach (var netInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (var addrInfo in netInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (addrInfo.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !addrInfo.Address.ToString().Contains("127.0.0.1"))
                            ipAdresses += (addrInfo.Address?.ToString()) + ", ";
                    }
                }


                var endpoint = $"{Constants.BaseEndpoint}configapp/";

                var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                if (UserDetail == null)
                {
                    return "ERRO DADOS DO USUARIO";
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("optinReportGuest", "true"),
                    new KeyValuePair<string, string>("codigousuario", UserDetail.codigousuario.ToString()),
                    new KeyValuePair<string, string>("codigoevento", eventoAtual.codigoevento.ToString()),
                    new KeyValuePair<string, string>("ipaddress", ipAdresses.ToString()),
                    new KeyValuePair<string, string>("deviceinfo", DeviceInfo.Model + " - " + DeviceInfo.Platform.ToString())
                });
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                return result;
            }
            catch (Exception ex)
            {
                return "ERRO";
            }
        }

        /// <summary>
        /// Records acceptance of the terms of use. The event code is 0 when no event is set. After
        /// a success status, a local UserTermAppModel with id 0 and the current time is stored.
        /// </summary>
        public async Task<string> InsertGuestsOptInUseTermAsync()
        {
            try
            {
                string ipAdresses = string.Empty;

                foreach (var netInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (var addrInfo in netInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (addrInfo.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !addrInfo.Address.ToString().Contains("127.0.0.1"))
                            ipAdresses += (addrInfo.Address?.ToString()) + ", ";
                    }
                }


                var endpoint = $"{Constants.BaseEndpoint}configapp/";

                var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                if (UserDetail == null)
                {
                    return "ERRO DADOS DO USUARIO";
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());
                int codigoeventoTemp = 0;
                if (eventoAtual == null || eventoAtual.codigoevento == 0)
                {
                    codigoeventoTemp = 0;
                }
                else
                {
                    codigoeventoTemp = eventoAtual.codigoevento;
                }
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("optinUseTerm", "true"),
                    new KeyValuePair<string, string>("codigousuario", UserDetail.codigousuario.ToString()),
                    new KeyValuePair<string, string>("codigoevento", codigoeventoTemp.ToString()),
                    new KeyValuePair<string, string>("ipaddress", ipAdresses.ToString()),
                    new KeyValuePair<string, string>("deviceinfo", DeviceInfo.Model + " - " + DeviceInfo.Platform.ToString())
                });
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                UserTermAppModel userTermAppModel = new UserTermAppModel()
                {
                    codigoevento = codigoeventoTemp,
                    codigousuario = UserDetail.codigousuario,
                    deviceinfo = DeviceInfo.Model + " - " + DeviceInfo.Platform.ToString(),
                    ipuser = ipAdresses.ToString(),
                    datareport = DateTime.Now,
                    id = 0
                };
                serviceBackup.WriteLastBackup(userTermAppModel);
                return result;
            }
            catch (Exception ex)
            {
                return "ERRO";
            }
        }

        /// <summary>
        /// Reads the user's stored terms acceptance from "configapp". Like the other configapp
        /// reads, it uses POST with a flag field. On any failure it returns an empty model.
        /// </summary>
        public async Task<UserTermAppModel> GetOptinUserTermAppAsync()
        {
            UserTermAppModel userterm = new UserTermAppModel();
            try
            {
                var endpoint = $"{Constants.BaseEndpoint}configapp";
                var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }

                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("MyoptinUseTerm", "true"),
                    new KeyValuePair<string, string>("codigousuario", UserDetail.codigousuario.ToString())
                });
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                userterm = JObject.Parse(content)["message"].ToObject<UserTermAppModel>();
                serviceBackup.WriteLastBackup(userterm);
            }
            catch (Exception ex)
            {
            }
            return userterm;
        }

        /// <summary>
        /// Reads the contact-sharing choices. The default model is kept, and nothing is stored,
        /// when "message" maps to null.
        /// </summary>
        public async Task<AcceptContactUser> GetAcceptContactUserAsync()
        {
            AcceptContactUser acceptUser = new AcceptContactUser();
            try
            {
                var endpoint = $"{Constants.BaseEndpoint}configapp";
                var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }

                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("configexchangecard", "true"),
                    new KeyValuePair<string, string>("codigousuario", UserDetail.codigousuario.ToString())
                });
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                AcceptContactUser acceptfromhub = JObject.Parse(content)["message"].ToObject<AcceptContactUser>();
                if (acceptfromhub != null)
                {
                    acceptUser = acceptfromhub;
                    serviceBackup.WriteLastBackup(acceptfromhub);
                }
            }
            catch (Exception ex)
            {
            }
            return acceptUser;
        }

        /// <summary>
        /// Reads the app version information under "message". Nothing is stored, and failures
        /// return an empty VersionAppModel.
        /// </summary>
        public async Task<VersionAppModel> GetVersionAppAsync()
        {
            VersionAppModel versionApp = new VersionAppModel();
            try
            {
                var endpoint = $"{Constants.BaseEndpoint}configapp";
                var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("versionapp", "true")
                });
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                versionApp = JObject.Parse(content)["message"].ToObject<VersionAppModel>();
            }
            catch (Exception ex)
            {
            }
            return versionApp;
        }

        #endregion


        #region TROCA CARTAO
        /// <summary>
        /// Loads the user's exchanged contacts. The URL uses UserDetail.codigousuario as it is
        /// before any token reload, so the reload only affects the header. Failures return an empty
        /// list.
        /// </summary>
        public async Task<IEnumerable<Contato>> GetContatosAsync()
        {
            IEnumerable<Contato> Contatos = new List<Contato>();

            try
            {
                var endpoint = $"{Constants.BaseEndpoint}cartoes/codigousuario/{UserDetail.codigousuario}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    Contatos = JObject.Parse(content)["contatos"].ToObject<IEnumerable<Contato>>();
                }
            }
            catch (Exception ex)
            {
            }
            return Contatos;
        }

        /// <summary>
        /// Sends a card exchange from the current guest to the given recipients. The reply's
        /// "message" is read as a map from integer keys to texts. On failure, a single entry keyed
        /// by the current event's codigousuario holds the offline message.
        /// </summary>
        public async Task<Dictionary<int, string>> PostTrocaCartaoAsync(string codigoconvidadodestinatarios, string codigousuariodestinatarios)
        {

            var trocarcartaoresult = new Dictionary<int, string>();
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("codigoconvidadoremetente", eventoAtual.codigoconvidado.ToString()),
                    new KeyValuePair<string, string>("codigoconvidadodestinatario", codigoconvidadodestinatarios),
                    new KeyValuePair<string, string>("codigousuariodestinatario", codigousuariodestinatarios)
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "cartoes");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formcontent;

                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                var contatostemp = JObject.Parse(content)["message"];

                trocarcartaoresult = contatostemp.ToObject<Dictionary<int, string>>();

            }
            catch (Exception ex)
            {
                trocarcartaoresult.Add(eventoAtual.codigousuario, "Verifique sua conexão com a internet, não é possivel trocar cartão no modo off-line.");
            }

            return trocarcartaoresult;
        }

        /// <summary>
        /// Overload for exchanges started from a notification. The codigoconvidadoremetente field
        /// carries an event code: eventoAtual.codigoevento when an event is set, otherwise
        /// NotificationDetail.CodigoEvento.
        /// </summary>
        public async Task<Dictionary<int, string>> PostTrocaCartaoAsync(NotificationsModel NotificationDetail, string codigoconvidadodestinatarios, string codigousuariodestinatarios)
        {

            var trocarcartaoresult = new Dictionary<int, string>();
            try
            {
                string codigoeventoTemp = string.Empty;
                if (eventoAtual != null)
                {
                    codigoeventoTemp = eventoAtual.codigoevento.ToString();
                }
                else
                {
                    codigoeventoTemp = NotificationDetail.CodigoEvento;
                }

                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("codigoconvidadoremetente", codigoeventoTemp),
                    new KeyValuePair<string, string>("codigoconvidadodestinatario", codigoconvidadodestinatarios),
                    new KeyValuePair<string, string>("codigousuariodestinatario", codigousuariodestinatarios)
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "cartoes");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formcontent;

                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                var contatostemp = JObject.Parse(content)["message"];

                trocarcartaoresult = contatostemp.ToObject<Dictionary<int, string>>();

            }
            catch (Exception ex)
            {
                // Uses key 0 when no event is set, so the failure entry can still be added.
                trocarcartaoresult.Add(eventoAtual != null ? eventoAtual.codigousuario : 0, "Verifique sua conexão com a internet, não é possivel trocar cartão no modo off-line.");
            }

            return trocarcartaoresult;
        }
        #endregion

        #region PDF

        /// <summary>
        /// Downloads any URL into a byte array with its own client. It returns null on a
        /// non-success status. This method has no catch, so exceptions, including an invalid URL,
        /// go to the caller.
        /// </summary>
        public async Task<byte[]> GetFileByteArray(string url)
        {
            byte[] pdfByteArray = null;

            using (HttpClient _client = new HttpClient(new HttpClientHandler()))
            {
                _client.BaseAddress = new Uri(url);
                using (var response = await _client.GetAsync(url))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        pdfByteArray = await response.Content.ReadAsByteArrayAsync();
                    }
                }
            }

            return pdfByteArray;
        }

        #endregion

        #region PostPushNotification
        /// <summary>
        /// Sends a push notification through the HubApifenbeLia host with Basic authorization from
        /// API.HUB_API_KEY. The model is serialised to UTF-8 JSON. It returns true only on a
        /// success status.
        /// </summary>
        public async Task<bool> PostPushNotification(NotificacaoModel notificationModel)
        {
            var notificationType = "pns";
            // The pns type and the target tag are fixed query parameters. If a development QR
            // login cleared HubApifenbeLia, this becomes a relative path.
            var endpoint = Constants.HubApifenbeLia + "api/notifications?pns=" + notificationType + "&to_tag=fenbeLiaApp";

            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", API.HUB_API_KEY);

                try
                {
                    var serializedNotification = JsonConvert.SerializeObject(notificationModel);

                    var response = await httpClient.PostAsync(endpoint, new StringContent(serializedNotification, System.Text.Encoding.UTF8, "application/json"));

                    response.EnsureSuccessStatusCode();

                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }
        #endregion
        #region Pesquisa em campo
        /// <summary>
        /// Marks messages as read by posting their ids as one comma-separated field. For example,
        /// [3, 7, 9] becomes "3,7,9". It returns the raw body, or an offline text on failure.
        /// </summary>
        public async Task<string> UpdateLidaMensagensAsync(List<int> idmensagemlista)
        {
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("ids", String.Join(",", idmensagemlista))
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "mensagem");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formcontent;

                var response = await client.SendAsync(request);
                string result = await response.Content.ReadAsStringAsync();

                return result;
            }
            catch (Exception)
            {
                return "Verifique sua conexão com a internet, não é possivel registrar as respostas da pesquisa no modo off-line.";
            }
        }

        #endregion

        /// <summary>
        /// Asks whether the current guest has already answered the event survey. It returns false
        /// on any failure, a missing value or a null "data".
        /// </summary>
        public async Task<bool> GetPesquisaRespondida()
        {
            PesquisaRespondida Resposta = new PesquisaRespondida();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}pesquisa/codigoconvidado/{eventoAtual.codigoconvidado}/codigoevento/{eventoAtual.codigoevento}/tipoconvidado/{eventoAtual.tipoconvidado}/respondida/1";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    Resposta = JObject.Parse(content)["data"].ToObject<PesquisaRespondida>();
                }

            }
            catch (Exception ex)
            {
            }
            // ToObject on a JSON null gives null, so the null-conditional operator and ?? turn
            // that case into false.
            return Resposta?.pesquisarespondida ?? false;
        }
        #region Contatos
        /// <summary>
        /// Loads contact invitations (convites/1) for UserDetail's user, using the same "contatos"
        /// shape as GetContatosAsync. Nothing is stored, and failures return an empty list.
        /// </summary>
        public async Task<IEnumerable<Contato>> GetConvitesAsync()
        {
            IEnumerable<Contato> Contatos = new List<Contato>();

            try
            {
                var endpoint = $"{Constants.BaseEndpoint}cartoes/codigousuario/{UserDetail.codigousuario}/convites/1";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    Contatos = JObject.Parse(content)["contatos"].ToObject<IEnumerable<Contato>>();
                }
            }
            catch (Exception ex)
            {
            }
            return Contatos;
        }

        /// <summary>
        /// Posts only the other guest's code to "cartoes" and reads the "bloqueado" property as a
        /// message/status pair. On an exception, only the message is set to an offline text.
        /// </summary>
        public async Task<VotacaoRestReturn> UpdateContatoBloquadoAsync(int codigoconvidadodestinatario)
        {
            VotacaoRestReturn result = new VotacaoRestReturn();
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("codigoconvidadodestinatario", codigoconvidadodestinatario.ToString())
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "cartoes");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formcontent;

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    result = JObject.Parse(content)["bloqueado"].ToObject<VotacaoRestReturn>();
                }

            }
            catch (Exception)
            {
                result.message = "Verifique sua conexão com a internet, não é possivel bloquear/desbloquear contatos no modo off-line.";
            }

            return result;
        }

        /// <summary>
        /// Asks the server about the block state between two users. The other user's code goes in
        /// the codigousuario segment and the current user's code in codigousuariodestinatario. Any
        /// failure returns the caller's bloqueadoBackup value.
        /// </summary>
        public async Task<bool> GetIsBlockedAsync(int codigousuariodestinatario, bool bloqueadoBackup)
        {
            bool bloqueado = bloqueadoBackup;
            try
            {
                var endpoint = $"{Constants.BaseEndpoint}cartoes/codigousuario/{codigousuariodestinatario}/codigousuariodestinatario/{UserDetail.codigousuario}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());
                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    bloqueado = JObject.Parse(content)["bloqueado"].ToObject<bool>();
                }

            }
            catch (Exception)
            {
            }
            return bloqueado;
        }

        public async Task<string> PostTrocaCartaoQrCodeAsync(string qrcode)
        {
            string trocarcartaoresult;
            try
            {
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("codigoconvidadoremetente", eventoAtual.codigoconvidado.ToString()),
                    new KeyValuePair<string, string>("codigoevento", eventoAtual.codigoevento.ToString()),
                    new KeyValuePair<string, string>("qrcode", qrcode.Split('/').Last())
                });
                var request = new HttpRequestMessage(HttpMethod.Post, Constants.BaseEndpoint + "cartoes");
                request.Headers.Add("Authorization", Constants.GetTokens());
                request.Content = formcontent;

                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                var contatostemp = JObject.Parse(content)["message"];

                trocarcartaoresult = contatostemp.ToString();
            }
            catch (Exception ex)
            {
                trocarcartaoresult = "Verifique sua conexão com a internet, não é possivel trocar cartão no modo off-line.";
            }

            return trocarcartaoresult;
        }
        #endregion

        /// <summary>
        /// Loads technical content for eventoAtual.codigoevento. It does not resolve the event from
        /// backup first. Results are stored, and failures return an empty list.
        /// </summary>
        public async Task<IEnumerable<AtividadeTecnica>> GetAtividadesTecnicasAsync()
        {
            IEnumerable<AtividadeTecnica> AtividadeTecnica = new List<AtividadeTecnica>();

            try
            {
                var endpoint = $"{Constants.BaseEndpoint}conteudo/codigoevento/{eventoAtual.codigoevento}";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    AtividadeTecnica = JObject.Parse(content)["conteudo"].ToObject<IEnumerable<AtividadeTecnica>>();
                    serviceBackup.WriteLastBackup(AtividadeTecnica);
                }

            }
            catch (Exception ex)
            {
            }
            return AtividadeTecnica;
        }

        /// <summary>
        /// Checks a URL with a HEAD request, a 15-second timeout and redirects disabled. It returns
        /// true only for status 200, so redirects, error statuses and exceptions all give false.
        /// </summary>
        public async Task<bool> URLExists(string url)
        {
            bool result = false;
            try
            {
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                webRequest.Timeout = 15000;
                webRequest.Method = "HEAD";
                webRequest.AllowAutoRedirect = false;
                using (System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)await (webRequest.GetResponseAsync()))
                {
                    result = (webResponse.StatusCode == System.Net.HttpStatusCode.OK);//Returns TRUE if the Status code == 200
                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Reads the single "inicioUltimaAtividade" number for the current event and guest type. It
        /// returns 0 on a non-success status or any exception.
        /// </summary>
        public async Task<double> GetInicioUltimaAtividadeAsync()
        {
            double inicioUltimaAtividade = 0;
            try
            {
                // The codigoconvidado segment is empty here, giving
                // "codigoconvidado//codigoevento". The server routes on that exact path.
                var endpoint = $"{Constants.BaseEndpoint}agendas/codigoconvidado//codigoevento/{eventoAtual.codigoevento}/tipoconvidado/{eventoAtual.tipoconvidado}/ultimaatividade/1";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    inicioUltimaAtividade = JObject.Parse(content)["inicioUltimaAtividade"].Value<double>();
                }

            }
            catch (Exception)
            {
            }
            return inicioUltimaAtividade;
        }

        /// <summary>
        /// Same request as GetParticipantesAsync with agrupar/1 added, read as grouped
        /// participants. The result is stored, and failures return an empty list.
        /// </summary>
        public async Task<IEnumerable<ParticipantesAgrupados>> GetParticipantesAgrupadosAsync()
        {
            IEnumerable<ParticipantesAgrupados> ParticipanteUser = new List<ParticipantesAgrupados>();
            try
            {
                if (eventoAtual.codigoevento == 0)
                {
                    if (serviceBackup.ReadLastBackup<Eventos>(true) != null)
                    {
                        foreach (var item in serviceBackup.ReadLastBackup<Eventos>(true))
                        {
                            if (item.eventoatual)
                            {
                                eventoAtual = item;
                            }
                        }
                    }
                }

                var endpoint = $"{Constants.BaseEndpoint}convidados/codigoevento/{eventoAtual.codigoevento}/codigoconvidado/{eventoAtual.codigoconvidado}/agrupar/1";

                var request = new HttpRequestMessage(HttpMethod.Get, endpoint);

                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }
                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    ParticipanteUser = JObject.Parse(content)["dataConvidados"].ToObject<IEnumerable<ParticipantesAgrupados>>();

                    // Salva backup offline
                    serviceBackup.WriteLastBackup(ParticipanteUser);
                }
            }
            catch (Exception ex)
            {
                ParticipanteUser = new List<ParticipantesAgrupados>();
            }
            return ParticipanteUser;
        }

        /// <summary>
        /// Loads the knowledge-week entries from "configapp". It returns null on any failure, and
        /// stores the list only when it is not null.
        /// </summary>
        public async Task<IEnumerable<SemanaConhecimento>> GetSemanasConhecimento()
        {
            try
            {
                var endpoint = $"{Constants.BaseEndpoint}configapp";
                var request = new HttpRequestMessage(HttpMethod.Post, endpoint);
                if (UserDetail.Token == null || string.IsNullOrEmpty(UserDetail.Token))
                {
                    UserDetail = serviceBackup.ReadLastBackup<Login>();
                }

                request.Headers.Add("Authorization", "BEARER " + UserDetail.Token.ToString());
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("SemanaConhecimento", "true")
                });
                request.Content = formcontent;
                var response = await client.SendAsync(request);
                string content = await response.Content.ReadAsStringAsync();
                // The body is parsed before the status check, so a reply with an error status that
                // is not JSON fails at parsing. Either path ends in the catch.
                var returnvalue = JObject.Parse(content)["message"]?.ToObject<IEnumerable<SemanaConhecimento>>();
                response.EnsureSuccessStatusCode();

                if (returnvalue != null)
                {
                    serviceBackup.WriteLastBackup(returnvalue);
                }

                return returnvalue;
            }
            catch (Exception)
            {

                return null;
            }
        }
    }
}
