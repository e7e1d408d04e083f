/*
 * Shows the current user's event activities in two groups, those they are enrolled in and those
 * still open, and lets them enroll or cancel. LoadAsync fetches the activities from HubService, or
 * from the last local backup if the fetch returns nothing. It fills Inscritos and Atividades and
 * builds ListaAtividades as date-grouped sections for display. AlterarAtividade is the single row
 * action: it routes to SelecionarAtividade or CancelarAtividade based on the row's image name.
 * Those two handlers post the change, move the item between the two collections and update the
 * Verify* visibility flags.
 */
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Controls;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    /// <summary>
    /// Its state lives in the two flat collections and the grouped ListaAtividades, which only
    /// LoadAsync rebuilds; the enroll and cancel handlers update only the flat collections.
    /// </summary>
    class AtividadeViewModel : BaseViewModel
    {
        /// <summary>
        /// Visibility flags set from collection counts: VerifyAddedActivities is true when there
        /// are no enrollments, VerifyCanceledActivities when there are, VerifyRegisterActivities
        /// when open activities exist, and VerifyRegisterActivitiesHeader when none do.
        /// </summary>
        private bool verifyAddedActivities;
        private bool verifyCanceledActivities;
        private bool verifyRegisterActivities;
        private bool verifyRegisterActivitiesHeader;
        private bool activitiesAndRegisters;
        private double activitieOpacity;
        private string userName;

        public Eventos EventoAtual;
        public bool VerifyAddedActivities { get => verifyAddedActivities; set => SetProperty(ref verifyAddedActivities, value); }
        public bool VerifyCanceledActivities { get => verifyCanceledActivities; set => SetProperty(ref verifyCanceledActivities, value); }
        public bool VerifyRegisterActivities { get => verifyRegisterActivities; set => SetProperty(ref verifyRegisterActivities, value); }
        public bool VerifyRegisterActivitiesHeader { get => verifyRegisterActivitiesHeader; set => SetProperty(ref verifyRegisterActivitiesHeader, value); }
        public bool ActivitiesAndRegisters { get => activitiesAndRegisters; set => SetProperty(ref activitiesAndRegisters, value); }
        public double ActivitieOpacity { get => activitieOpacity; set => SetProperty(ref activitieOpacity, value); }
        public string UserName { get => userName; set => SetProperty(ref userName, value); }

        //Commands
        public ICommand SelecionarAtividadeCommand { get; private set; }
        public ICommand CancelarAtividadeCommand { get; private set; }
        public ICommand AlterarAtividadeCommand { get; private set; }

        //Collections
        public ObservableCollection<AtividadeDetails> Atividades { get; }
        public ObservableCollection<AtividadeDetails> Inscritos { get; }
        public ObservableCollection<ListViewAtividades> ListaAtividades { get; set; }

        /// <summary>
        /// The three collections are created once here and only cleared or added to afterwards, so
        /// bindings keep pointing at the same instances.
        /// </summary>
        public AtividadeViewModel()
        {
            #region Envent Handler (Method Click)
            SelecionarAtividadeCommand = new Command(SelecionarAtividade);
            CancelarAtividadeCommand = new Command(CancelarAtividade);
            AlterarAtividadeCommand = new Command(AlterarAtividade);
            #endregion
            Atividades = new ObservableCollection<AtividadeDetails>();
            Inscritos = new ObservableCollection<AtividadeDetails>();
            ListaAtividades = new ObservableCollection<ListViewAtividades>();
        }

        //Execute command - change row bind to list view - call function connection
        private async void SelecionarAtividade(object obj)
        {
            // Enrolling needs the server, so the connectivity check comes before anything else;
            // when offline only a message is shown and the refresh command runs, and no list is
            // touched.
            ControlConnect controlConnect = new ControlConnect();
            if (await controlConnect.VerifyConnect())
            {
                LoadingValues = true;
                AtividadeDetails atividade = (AtividadeDetails)obj;
                // A maximum of 0 means no limit. For example, max 0 with 35 enrolled is allowed,
                // while max 20 with 20 enrolled falls through to the no-vacancies message.
                if (atividade.NumeroMaxParticipantes > atividade.TotalParticipantes
                    || atividade.NumeroMaxParticipantes == 0)
                {
                    bool verify = await DisplayAlertApp("Aviso", "Confirmar inscrição na atividade?", "Sim", "Não");
                    if (verify == true)
                    {
                        // Acao tells the service which way to change the enrollment: "sim" enrolls
                        // here and "não" cancels in CancelarAtividade.
                        atividade.Acao = "sim";
                        string msg = await HubService.PostActivitiesAsync(atividade);
                        // Success is detected only by "SUCESSO" appearing anywhere in the reply,
                        // in any letter case; any other reply is shown to the user as it stands.
                        if (!msg.ToUpper().Contains("SUCESSO"))
                        {
                            await DisplayAlertApp("Aviso", msg, "OK");
                            RefreshCommandPush.Execute(this);
                            LoadingValues = false;
                            return;
                        }
                        // The copy carries over the listed display fields only, so
                        // ConfirmacaoAtividade and Acao keep their defaults on it. The Remove
                        // below still uses the original instance, which is the one Atividades
                        // holds.
                        AtividadeDetails atividadeSelect = new AtividadeDetails
                        {
                            Nome = atividade.Nome,
                            Local = atividade.Local,
                            TipoAtividade = atividade.TipoAtividade,
                            DataInicio = atividade.DataInicio,
                            DataTermino = atividade.DataTermino,
                            NumeroMaxParticipantes = atividade.NumeroMaxParticipantes,
                            DiaSemana = atividade.DiaSemana,
                            ActivitieOpacity = atividade.ActivitieOpacity,
                            TotalParticipantes = atividade.TotalParticipantes,
                            PresencaConvidado = atividade.PresencaConvidado
                        };

                        Inscritos.Add(atividadeSelect);
                        Atividades.Remove(atividade);
                        // After a successful enrollment there is at least one enrollment, so the
                        // empty state is hidden and the enrolled area is shown.
                        VerifyAddedActivities = false;
                        VerifyCanceledActivities = true;
                        if (Atividades.Count <= 0)
                        {
                            VerifyRegisterActivities = false;
                        }
                        else
                        {
                            VerifyRegisterActivities = true;
                        }
                    }
                }
                else
                {
                    await DisplayAlertApp("Aviso", "Não existe mais vagas para essa atividade.", "Ok");
                }
                // The refresh command runs on both the confirmed and the declined path, and also
                // when there are no vacancies.
                RefreshCommandPush.Execute(this);
                LoadingValues = false;
            }
            else
            {
                await DisplayAlertApp("Aviso", "Verifique sua conexão com a internet, não é possivel realizar inscrições ou cancelamentos de atividades no modo off-line.", "Ok");
                RefreshCommandPush.Execute(this);
            }

        }

        //Execute command - change row bind to list view - call function connection
        private async void CancelarAtividade(object obj)
        {
            ControlConnect controlConnect = new ControlConnect();
            // Cancelling uses the same online-only guard as enrolling.
            if (await controlConnect.VerifyConnect())
            {
                LoadingValues = true;
                AtividadeDetails atividade = (AtividadeDetails)obj;

                bool verify = await DisplayAlertApp("Aviso", "Cancelar a inscrição na atividade?", "Sim", "Não");
                if (verify == true)
                {
                    // "não" marks this post as a cancellation for the same service call used to
                    // enroll.
                    atividade.Acao = "não";
                    string msg = await HubService.PostActivitiesAsync(atividade);
                    if (!msg.ToUpper().Contains("SUCESSO"))
                    {
                        await DisplayAlertApp("Aviso", msg, "OK");
                        RefreshCommandPush.Execute(this);
                        return;
                    }

                    // Setting "mais.png" on the copy makes a later AlterarAtividade on it route to
                    // SelecionarAtividade, so the row can be enrolled again.
                    AtividadeDetails atividadeSelect = new AtividadeDetails
                    {
                        Nome = atividade.Nome,
                        Local = atividade.Local,
                        TipoAtividade = atividade.TipoAtividade,
                        DataInicio = atividade.DataInicio,
                        DataTermino = atividade.DataTermino,
                        NumeroMaxParticipantes = atividade.NumeroMaxParticipantes,
                        DiaSemana = atividade.DiaSemana,
                        ActivitieOpacity = atividade.ActivitieOpacity,
                        TotalParticipantes = atividade.TotalParticipantes,
                        PresencaConvidado = atividade.PresencaConvidado,
                        ConfirmacaoAtividade = "mais.png"
                    };

                    Atividades.Add(atividadeSelect);
                    Inscritos.Remove(atividade);
                    // The flags only switch to the empty state when the last enrollment is
                    // removed; otherwise they keep their current values.
                    if (Inscritos.Count <= 0)
                    {
                        VerifyAddedActivities = true;
                        VerifyCanceledActivities = false;
                    }
                    if (Atividades.Count <= 0)
                    {
                        VerifyRegisterActivities = false;
                    }
                    else
                    {
                        VerifyRegisterActivities = true;
                    }
                }
                else
                {
                    // When the user declines, each enrolled item is taken out and re-added, so
                    // Inscritos raises Reset and Add notifications and bound rows are redrawn.
                    // Each item ends with Acao "não".
                    var nList = new ObservableCollection<AtividadeDetails>();

                    foreach (var itemLoadPage in Inscritos)
                    {
                        itemLoadPage.Acao = "sim";
                        nList.Add(itemLoadPage);
                    }

                    Inscritos.Clear();
                    foreach (var itemLoadPage in nList)
                    {
                        itemLoadPage.Acao = "não";
                        Inscritos.Add(itemLoadPage);
                    }
                }
                RefreshCommandPush.Execute(this);
            }
            else
            {
                await DisplayAlertApp("Aviso", "Verifique sua conexão com a internet, não é possivel realizar inscrições ou cancelamentos de atividades no modo off-line.", "Ok");
                RefreshCommandPush.Execute(this);
            }
        }

        //Verify which image of op
        private void AlterarAtividade(object obj)
        {
            // Only the exact string "mais.png" counts as not enrolled; any other value, including
            // null, is sent to cancellation.
            if (((AtividadeDetails)obj).ConfirmacaoAtividade == "mais.png")
            {
                SelecionarAtividadeCommand.Execute(obj);
            }
            else
            {
                CancelarAtividadeCommand.Execute(obj);
            }
        }

        //Fill list Activities and Actions
        public async override Task LoadAsync()
        {
            // LoadingValues is set and then notified explicitly before the slow fetch.
            LoadingValues = true;
            OnPropertyChanged(nameof(LoadingValues));
            BackupService serviceBackup = new BackupService();

            var atividadesList =await HubService.GetActivitiesAsync();
            // An empty server result, whether from being offline or from a real empty list, is
            // treated the same way: the last backup of AtividadeDetails is read instead.
            if (atividadesList.Count() <= 0)
            {
                atividadesList = serviceBackup.ReadLastBackup<AtividadeDetails>(true, string.Empty);
            }

            // All three collections are cleared before refilling, so calling LoadAsync again does
            // not duplicate rows.
            Inscritos.Clear();
            Atividades.Clear();
            ListaAtividades.Clear();

            foreach (var item in atividadesList)
            {
                // PresencaConvidado decides the bucket and the row icon: false means open
                // ("mais.png"), true means enrolled ("menos.png").
                if (item.PresencaConvidado == false)
                {
                    item.ConfirmacaoAtividade = "mais.png";
                    Atividades.Add(item);
                }
                else
                {
                    item.ConfirmacaoAtividade = "menos.png";
                    Inscritos.Add(item);
                }

                // A full activity is dimmed: max 20 with 20 enrolled gives 0.30, max 20 with 5
                // gives 1, and max 0 (no limit) always gives 1.
                if (item.NumeroMaxParticipantes <= item.TotalParticipantes
                    && item.NumeroMaxParticipantes > 0)
                {
                    item.ActivitieOpacity = 0.30;
                }
                else
                {
                    item.ActivitieOpacity = 1;
                }
            }

            // The collections were filled item by item; these notifications follow once the batch
            // is complete.
            OnPropertyChanged(nameof(Inscritos));
            OnPropertyChanged(nameof(Atividades));

            //Group Activities added
            if (Inscritos.Count <= 0)
            {
                VerifyAddedActivities = true;
                VerifyCanceledActivities = false;
            }
            else
            {
                var sorted = new List<Atividade>();
                // Items are bucketed by the calendar day of DataInicio, ignoring the time. GroupBy
                // keeps the order in which each day first appears in the source list, and nothing
                // here sorts the groups by date.
                var groups = Inscritos.GroupBy(x => Convert.ToDateTime(x.DataInicio).Date);
                // group.Key is already a non-nullable DateTime, so the pattern below matches every
                // group and only binds it to result.
                foreach (var group in groups)
                {
                    // Verify if date changes
                    if (group.Key is DateTime result)
                    {
                        // Each day header is "dd/MM", a bullet, then the weekday name, both
                        // formatted with the current culture.
                        sorted.Add(new Atividade()
                        {
                            TitleAtv = result.Date.ToString("dd/MM") + " • " + result.Date.ToString("dddd"),
                            Atividades = group.ToList<AtividadeDetails>()
                        });
                    }
                }
                // The enrolled section is added before the open one, so it appears first in
                // ListaAtividades.
                ListaAtividades.Add(new ListViewAtividades("Suas Atividades", "VOCÊ ESTÁ INSCRITO NAS ATIVIDADES ABAIXO", sorted));
                VerifyAddedActivities = false;
                VerifyCanceledActivities = true;
            }

            //Group activities
            if (Atividades.Count <= 0)
            {
                // With no open activities the list flag is off and the header flag is on; the
                // non-empty branch below reverses both.
                VerifyRegisterActivities = false;
                VerifyRegisterActivitiesHeader = true;
            }
            else
            {
                var sorted = new List<Atividade>();
                // The open activities are grouped the same way as the enrolled ones, using the
                // group key directly.
                var groups = Atividades.GroupBy(x => Convert.ToDateTime(x.DataInicio).Date);
                foreach (var group in groups)
                {
                    sorted.Add(new Atividade()
                    {
                        TitleAtv = group.Key.ToString("dd/MM") + " • " + group.Key.ToString("dddd"),
                        Atividades = group.ToList<AtividadeDetails>()
                    });
                }
                VerifyRegisterActivities = true;
                VerifyRegisterActivitiesHeader = false;
                ListaAtividades.Add(new ListViewAtividades("Atividades", "INSCREVA-SE O QUANTO ANTES, VAGAS LIMITADAS", sorted));
            }

            //Verify if exist any activity to actions
            //If not exist activity to activate
            //Then show message
            if (Atividades.Count <= 0 && Inscritos.Count <= 0)
            {
                // ActivitiesAndRegisters is false only when both buckets are empty, which happens
                // when neither the server nor the backup yielded any activity.
                ActivitiesAndRegisters = false;
            }
            else
            {
                ActivitiesAndRegisters = true;
            }
            //VerifyAddedActivities == false and Count = 0
            if (Atividades.Count() <= 0 && Inscritos.Count() <= 0)
            {
                // This overrides the true that the empty-Inscritos branch set earlier. With both
                // lists empty, all of VerifyAddedActivities, VerifyCanceledActivities and
                // VerifyRegisterActivities end up false.
                VerifyAddedActivities = false;
            }
            // The setters already notify on change; these calls raise the same names again,
            // including ListaAtividades, whose instance is unchanged.
            OnPropertyChanged(nameof(VerifyRegisterActivities));
            OnPropertyChanged(nameof(VerifyCanceledActivities));
            OnPropertyChanged(nameof(VerifyAddedActivities));
            OnPropertyChanged(nameof(ListaAtividades));
            OnPropertyChanged(nameof(LoadingValues));
            LoadingValues = false;
        }
    }
}
