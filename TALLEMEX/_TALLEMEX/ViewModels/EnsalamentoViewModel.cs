/*
 * Builds the grouped room-seating list. Each seating group from the hub service, or from the last
 * backup when the service returns none, becomes one ListViewEnsalamento. Each entry holds a header
 * with the date, room and time span, the group's current-activity flag, and its participants
 * de-duplicated and sorted by name. Tapping a participant opens their detail page only if they
 * have checked in; otherwise an alert is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.Models;
using _TALLEMEX.UI.Controls;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class EnsalamentoViewModel : BaseViewModel
    {
        public Participantes participante;
        #region Commands

        /// <summary>
        /// A new Command instance is created on every read of this property.
        /// </summary>
        public ICommand SelectedParticipantesCommandUsersCard
        {
            get { return new Command<Participantes>(async (Participantes participante) => await ExecuteShowCardParticipantesCommand(participante)); }
        }

        #endregion

        #region Properties
        public Participantes Participante
        {
            get { return participante; }
            set { SetProperty(ref participante, value); }
        }

        #endregion

        #region variaveis
        public ObservableCollection<ListViewEnsalamento> EnsalamentoLista { get; set; } =
            new ObservableCollection<ListViewEnsalamento>();
        #endregion

        #region Construtor
        public EnsalamentoViewModel(Eventos eventoAtual)
        {
            EventoAtual = eventoAtual;
        }
        #endregion


        private async Task ExecuteShowCardParticipantesCommand(Participantes participanteselecionado)
        {
            // A null participant and a CodigoUsuario of 0 are treated alike, and both clear
            // Participante.
            if (participanteselecionado != null && participanteselecionado.CodigoUsuario != 0)
            {
                if (participanteselecionado.CheckIn)
                    await PushAsync<ParticipantesDetailViewModel>(participanteselecionado, EventoAtual);
                else
                {
                    // The alert is awaited, so Participante is cleared only after it is dismissed.
                    await DisplayAlertApp("Aviso", "Este participante ainda não fez checkin no Evento.", "Ok");
                    Participante = null;
                }
            }
            else
                Participante = null;
        }

        public override async Task LoadAsync()
        {

            var EnsalamentoListaBackup = new List<ListViewEnsalamento>();

            var gruposEnsalamento = await HubService.GetEnsalamentoAsync();
            EnsalamentoLista = new ObservableCollection<ListViewEnsalamento>(EnsalamentoListaBackup);


            if (!gruposEnsalamento.Any())
            {
                gruposEnsalamento = serviceBackup.ReadLastBackup<Ensalamento>(true);
            }

            foreach (var grupo in gruposEnsalamento)
            {
                var listaselecionada = new List<Participantes>();
                // Sorting by newest Databatida first and grouping by CodigoConvidado keeps only
                // the latest record per guest; of two records at 09:00 and 10:30, the 10:30 one is
                // kept.
                foreach (var participantes in grupo.participantes.OrderByDescending(x => x.Databatida).GroupBy(x => x.CodigoConvidado))
                {
                    listaselecionada.Add(participantes.FirstOrDefault());
                }
                // Header pattern is "dd/MM | room | HH:mm - HH:mm", with both dates taken from the
                // group's start and end times.
                var headerTitle = grupo.datainicio.ToString("dd/MM") + " | " + grupo.local + " | " + grupo.datainicio.ToString("HH:mm") + " - " + grupo.datatermino.ToString("HH:mm");
                EnsalamentoListaBackup.Add(new ListViewEnsalamento(headerTitle, grupo.atividadeatual, listaselecionada.OrderBy(x => x.NomePessoa)));
            }

            // With no groups at all, one placeholder group holds a single fake participant whose
            // name and company fields carry the "not available" message; it has CheckIn set to
            // true.
            if (EnsalamentoListaBackup.Count == 0)
            {
                EnsalamentoListaBackup.Add(new ListViewEnsalamento("", false, new List<Participantes>()
                {
                    new Participantes()
                    {
                        NomePessoa = TranslateString.TranslateText("Ensalamento não disponível."),
                        NomeFantasia = TranslateString.TranslateText("Tente novamente mais tarde."),
                        ApelidoPessoa = "",
                        CargoPessoa = "",
                        Img = "CIO.png",
                        Cartaocor = "000000,FFFFFF",
                        CheckIn = true
                    }

                }));
            }

            // The collection is replaced wholesale, and because the auto-property does not notify,
            // the change is raised by name.
            EnsalamentoLista = new ObservableCollection<ListViewEnsalamento>(EnsalamentoListaBackup);

            OnPropertyChanged("EnsalamentoLista");
        }
    }
}
