/*
 * Loads one attendee's agenda for a screen and prepares it for display. Activities come from the
 * hub when a connection is available, otherwise from the last local backup, and are copied into
 * AllActivities and ListActivities. The load also derives group header texts from sponsored
 * activities, a last-update label, and the button text and color. It also builds one EventDate per
 * distinct day, with today's day preselected. When the date picker changes, OnDateSelectedPicker
 * rebuilds ListActivities from the backup for that day only, colors each entry by whether it is
 * running, upcoming or finished, and scrolls the list.
 */
using _TALLEMEX.Models;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using FFImageLoading.Forms;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class AgendaViewModel : BaseViewModel
   {
       #region Declaracoe de Variaveis

       public ListView ListaAgenda;

       public ButtonMedium botaoselecinarAgenda;
       /// <summary>
       /// Connectivity check used only to choose the text and color of the last-update label; the
       /// data fetch itself uses ConnectionsService.
       /// </summary>
       ControlConnect internet = new ControlConnect();
        /// <summary>
        /// Activities bound to the list. After a load it holds every activity; after a date
        /// selection it holds only those of the chosen day, or one placeholder.
        /// </summary>
        public ObservableCollection<Agenda> ListActivities { get; }
        public ObservableCollection<EventDate> EventsDates { get; }
        /// <summary>
        /// Full set read for the current agenda type; ListActivities is filled from it, so it is
        /// cleared and refilled before every rebuild.
        /// </summary>
        ObservableCollection<Agenda> AllActivities { get; }

       Login UserDetail = new Login();
       public Agenda SelectedAgenda;


       int userCode;
       int userEventCode;
       int userType;        
       int languageOS;
       int selectedIndexDatePicker;
       int selectedItemList;
       double opacityCell;

       string lastUpdateList;
       string colorAtualizacao;
       string textoBotao;
       Xamarin.Forms.Color colorButton;

       bool boolIsDetailSelected;
       DateTimeOffset dataAtualizacao;

       int tipoagenda;
       string primeirodianomegrupo;
       /// <summary>
       /// Starts empty so that, until a load finds two differently named groups,
       /// PrimeiroDiaSemanaGrupo falls back to the plain group label.
       /// </summary>
       string segundodianomegrupo = string.Empty;
       string primeirodiasemanagrupo;
       string segundodiasemanagrupo;
       string primeirodiacorgrupo;
       string segundodiacorgrupo;

        #endregion

        #region Declaraçaoo de Propriedades
        public int UserCode
        {
            get { return userCode; }
            set { SetProperty(ref userCode, value); }
        }
        public int UserEventCode
        {
            get { return userEventCode; }
            set { SetProperty(ref userEventCode, value); }
        }
        public int UserType
        {
            get { return userType; }
            set { SetProperty(ref userType, value); }
        }

        public int SelectedIndexDatePicker
        {
            get { return selectedIndexDatePicker; }
            set { SetProperty(ref selectedIndexDatePicker, value); }
        }

        public int LanguageOS
        {
            get { return languageOS; }
            set { SetProperty(ref languageOS, value); }
        }

        public int SelectedItemList
        {
            get { return selectedItemList; }
            set { SetProperty(ref selectedItemList, value); }
        }
        public double OpacityCell
        {
            get { return opacityCell; }
            set { SetProperty(ref opacityCell, value); }
        }


        public string LastUpdateList
        {
            get { return lastUpdateList; }
            set { SetProperty(ref lastUpdateList, value); }
        }

        public string ColorAtualizacao
        {
            get { return colorAtualizacao; }
            set { SetProperty(ref colorAtualizacao, value); }
        }

        public string TextoBotao
        {
            get { return textoBotao; }
            set { SetProperty(ref textoBotao, value); }
        }

        public bool BoolIsDetailSelected
        {
            get { return boolIsDetailSelected; }
            set { SetProperty(ref boolIsDetailSelected, value); }
        }

        public DateTimeOffset DataAtualizacao
        {
            get { return dataAtualizacao; }
            set { SetProperty(ref dataAtualizacao, value); }
        }

        public Xamarin.Forms.Color ColorButton
        {
            get { return colorButton; }
            set { SetProperty(ref colorButton, value); }
        }
        public int Tipoagenda
        {
            get { return tipoagenda; }
            set { SetProperty(ref tipoagenda, value); }
        }
        public string PrimeiroDiaNomeGrupo
        {
            get { return primeirodianomegrupo; }
            set { SetProperty(ref primeirodianomegrupo, value); }
        }
        public string SegundoDiaNomeGrupo
        {
            get { return segundodianomegrupo; }
            set { SetProperty(ref segundodianomegrupo, value); }
        }
        public string PrimeiroDiaSemanaGrupo
        {
            get { return primeirodiasemanagrupo; }
            set { SetProperty(ref primeirodiasemanagrupo, value); }
        }
        public string SegundoDiaSemanaGrupo
        {
            get { return segundodiasemanagrupo; }
            set { SetProperty(ref segundodiasemanagrupo, value); }
        }
        public string PrimeiroDiaCorGrupo
        {
            get { return primeirodiacorgrupo; }
            set { SetProperty(ref primeirodiacorgrupo, value); }
        }
        public string SegundoDiaCorGrupo
        {
            get { return segundodiacorgrupo; }
            set { SetProperty(ref segundodiacorgrupo, value); }
        }

        #endregion

        /// <summary>
        /// tpagenda is kept as Tipoagenda, which is passed to the hub call and used as the backup
        /// key; 0 selects the personal agenda button and any other value the companion one.
        /// BoolIsDetailSelected starts true so the first LoadAsync performs a load.
        /// </summary>
        public AgendaViewModel(int tpagenda)
        {

            BoolIsDetailSelected = true;
            EventoAtual = new Eventos();
            ListActivities = new ObservableCollection<Agenda>();
            EventsDates = new ObservableCollection<EventDate>();
            AllActivities = new ObservableCollection<Agenda>();

            // The command can execute only while IsEnabled holds; LoadingAgendaValues sets
            // IsEnabled to true when it finishes.
            ShowDetailAgendaActivitiesCommand = new Command<Agenda>(async (Agenda agenda) => await ExecuteDetailAgendaActivitiesCommand(agenda), (Agenda agenda) => IsEnabled);
            SelectedAgenda = new Agenda();

            ColorButton = new Xamarin.Forms.Color();
            Tipoagenda = tpagenda;
            ListaAgenda = new Xamarin.Forms.ListView();
        }

        /// <summary>
        /// Reloads only while BoolIsDetailSelected is true. Opening an activity's detail sets it to
        /// false, so returning from the detail page does not reload unless something sets the flag
        /// back.
        /// </summary>
        public override async Task LoadAsync()
        {
            if (BoolIsDetailSelected)
            {
                await LoadingAgendaValues();

            }
        }

        /// <summary>
        /// Runs its body only when SelectedIndexDatePicker is 0. At the end it sets that index to
        /// today's position among the dates, so when today is not the first date, later calls do
        /// nothing until the index returns to 0.
        /// </summary>
        public async Task LoadingAgendaValues()
        {
            if(SelectedIndexDatePicker == 0)
            {
                LoadingValues = true;
                ListActivities.Clear();
                AllActivities.Clear();
                IEnumerable<Agenda> agendalist = new List<Agenda>();
                // The empty list stands in when offline, so the backup branch below is taken.
                if (await ConnectionsService.VerifyConnect())
                {
                    agendalist = await HubService.GetAgendaUserAsync(Tipoagenda);
                }
                // Null or empty hub results fall back to the last backup saved under the agenda
                // type as key, e.g. "1" for Tipoagenda 1.
                if(agendalist == null || !agendalist.Any())
                    agendalist = serviceBackup.ReadLastBackup<Agenda>(true, Tipoagenda.ToString());

                if(agendalist != null && agendalist.Any())
                {
                    // Only sponsored entries with a group name count; sorting by start time makes
                    // first and last the earliest and latest group days.
                    var grupos = agendalist.Where(p => p.CodigoCota != 0 && !string.IsNullOrEmpty(p.NomeGrupo)).OrderBy(p => p.DataInicio);
                    if (grupos.Any())
                    {
                        var first = grupos.FirstOrDefault();
                        var last = grupos.LastOrDefault();
                        // Names compare trimmed and upper-cased, so "Grupo A" and " GRUPO A" count
                        // as one group and no second-day values are set. When they differ, a
                        // latest entry named "Grupo B" gives SegundoDiaNomeGrupo "B".
                        if (first.NomeGrupo.Trim().ToUpper() != last.NomeGrupo.Trim().ToUpper())
                        {
                            SegundoDiaNomeGrupo = last.NomeGrupo.Trim().ToUpper().Replace("GRUPO ", "");
                            SegundoDiaSemanaGrupo = last.DiaSemana.ToUpper();
                            SegundoDiaCorGrupo = last.CorGrupo;
                        }
                        PrimeiroDiaNomeGrupo = first.NomeGrupo.Trim().ToUpper().Replace("GRUPO ", "");
                        PrimeiroDiaCorGrupo = first.CorGrupo;
                        // With a single group, the weekday is replaced by the word GRUPO.
                        // SegundoDiaNomeGrupo is not cleared here, so a value from an earlier load
                        // on this instance still counts.
                        if (!string.IsNullOrEmpty(SegundoDiaNomeGrupo))
                        {
                            PrimeiroDiaSemanaGrupo = first.DiaSemana.ToUpper();
                        }
                        else
                        {
                            PrimeiroDiaSemanaGrupo = "GRUPO";
                        }
                    }
                }
                foreach (var activitie in agendalist)
                {
                    // Entries whose title contains INTERACT in any case are flagged and given a
                    // special glyph string for the cell.
                    if (activitie.TituloDescricao != null && activitie.TituloDescricao.ToUpper().Contains("INTERACT"))
                    {
                        activitie.BoolFourTroba = true;
                        activitie.FourTroba = "\ue900";
                    }
                    AllActivities.Add(activitie);
                }
                OnPropertyChanged("AllActivities");

                // Type 0 shows the personal agenda label on a grey button; every other type shows
                // the companion label with a different color.
                if (Tipoagenda == 0)
                {
                    ColorButton = Xamarin.Forms.Color.FromHex("8C8C8C");
                    TextoBotao = "Minha Agenda".ToUpper();

                }
                else
                {
                    ColorButton = Xamarin.Forms.Color.FromHex("#E9652C");
                    TextoBotao = "Acompanhante".ToUpper();
                }

                // Starts at the default minimum value so the newest dataAtualizacao among all
                // activities wins; with no activities it stays at that minimum.
                DateTimeOffset dtHighestLastUpdate = new DateTimeOffset();
                foreach (var activitie in AllActivities)
                {
                    ListActivities.Add(activitie);
                    if (activitie.dataAtualizacao > dtHighestLastUpdate)
                        dtHighestLastUpdate = activitie.dataAtualizacao;
                }

                // Only the color and an Off-line prefix depend on this second connectivity check;
                // both branches show the same newest update time.
                if (await internet.VerifyConnect())
                {



                    ColorAtualizacao = "#438B3F";

                    DataAtualizacao = dtHighestLastUpdate;
                    // Formats as the translated prefix, then the hour, the letter h, the minutes,
                    // a dash and month/day; a time of 9:05 shows as 09h05.
                    LastUpdateList = $"{TranslateString.TranslateText("Ultima atualização:")} {string.Format("{0:HH}", DataAtualizacao) }h{string.Format("{0:mm}", DataAtualizacao)} - {string.Format("{0:MM/dd}", DataAtualizacao)}";
                }
                else
                {
                    DataAtualizacao = dtHighestLastUpdate;
                    ColorAtualizacao = "#B01010";
                    LastUpdateList = $"(Off-line) {TranslateString.TranslateText("Ultima atualização:")} {string.Format("{0:HH}", DataAtualizacao) }h{string.Format("{0:mm}", DataAtualizacao)} - {string.Format("{0:MM/dd}", DataAtualizacao)}";
                }

                OnPropertyChanged("ListActivities");

                // One EventDate per distinct calendar day, in the order the days first appear in
                // ListActivities rather than sorted.
                var dates = ListActivities.Select(a => a.DataInicio.Date).Distinct().Select(o => new EventDate { Date = o }).ToList();

                EventsDates.Clear();

                int selectedIndex = 0, index = 0;
                // selectedIndex stays 0 when no day equals today, so the first listed day is
                // preselected.
                foreach (var date in dates)
                {
                    if (date.Date.Date == DateTimeOffset.Now.Date)
                        selectedIndex = index;

                    EventsDates.Add(date);
                    index++;
                }



                OnPropertyChanged("AllActivities");
                OnPropertyChanged("EventsDates");
                SelectedIndexDatePicker = selectedIndex;
                OnPropertyChanged("SelectedIndexDatePicker");
                LoadingValues = false;
                OnPropertyChanged("LoadingValues");
                IsEnabled = true;
                // Re-enables the detail navigation page of the master page at the root of the
                // navigation stack. Nothing happens if the root is not a MasterDetailPage or its
                // Detail is not a NavigationPage.
                var masterpage = Application.Current.MainPage?.Navigation?.NavigationStack?.First() as MasterDetailPage;
                if (masterpage != null)
                {
                    var navpage = masterpage.Detail as NavigationPage;
                    if (navpage != null)
                        navpage.IsEnabled = true;
                }

            }

        }


        #region Seleção de Data da Agenda no PICKER
        /// <summary>
        /// Handles a picker selection by re-reading the backup only, never the hub, so it shows the
        /// data saved for this agenda type. Nothing happens for a negative SelectedIndex. lvwAgenda
        /// is scrolled to the chosen entry.
        /// </summary>
        public void OnDateSelectedPicker(Xamarin.Forms.Picker AgendaPicker, Xamarin.Forms.ListView lvwAgenda)
        {

            if (AgendaPicker.SelectedIndex >= 0)
            {
                //Obtendo a data selecionada pelo picker da Agenda
                var itemSelected = AgendaPicker.SelectedItem;
                //Caso exista uma selecionada convertemos a seleção para o tipo
                EventDate dateSelected = (EventDate)AgendaPicker.SelectedItem;

                var index = -1;
                LoadingValues = true;
                if (dateSelected != null)
                {
                    ListActivities.Clear();
                    AllActivities.Clear();

                    // Uses the same backup key as the load, so the agenda type decides which saved
                    // list is read.
                    var allact = serviceBackup.ReadLastBackup<Agenda>(true,Tipoagenda.ToString());
                    AllActivities.Clear();
                    foreach(var act in allact)
                    {
                        if(act.Categoria != null && act.Categoria.ToUpper().Contains("INTERACT"))
                        {
                            // Upper-cases the whole category and drops the leading 4 from
                            // 4INTERACTING, e.g. "4Interacting Lab" becomes "INTERACTING LAB".
                            act.Categoria = act.Categoria.ToUpper().Replace("4INTERACTING", "INTERACTING");
                            act.BoolFourTroba = true;
                            act.FourTroba = "\ue900";
                        }
                        
                        AllActivities.Add(act);
                    }
                    //Verifica se existe programação na data selecionada caso não cria um item na programação para indicar que não existe programação na agenda selecionada.
                    if(AllActivities.Count() <= 0)
                    {
                        ListActivities.Add(new Agenda
                        {
                            Categoria = "Nenhum agendamento",
                            Descricao = "Nenhuma programação na agenda selecionada foi encontrado, tente novamente mais tarde.",
                            DataInicio = (DateTimeOffset)DateTime.Now.ToLocalTime(),
                            DataTermino = (DateTimeOffset)DateTime.Now.AddHours(1).ToLocalTime(),
                            ColorItem = "#04FD74",
                            DiaSemana = DateTime.Now.DayOfWeek.ToString(),
                            Local = " ",
                            IsPat = false,
                            LogoPatrocinador = "Icon.png",
                            NomeAtividade = "Nenhuma Atividade agendada atualmente.",
                            dataAtualizacao = DateTime.Now,
                            Mapa = " ",
                            NomePatrocinador = "Patrocinador Exemplo",
                            OpacityCell = 1.0,
                            CodigoCota =  0,
                            IsLast = false,
                            version = 0.0                            
                        });
                    }


                    // Cleared so that the first running activity, or failing that the first
                    // upcoming one, becomes the scroll target.
                    SelectedAgenda = null;
                    var isFirst = false;


                    // Compares calendar dates only. index counts the entries added so far, so it
                    // is the position each one takes in ListActivities.
                    foreach (var p in AllActivities.Where(a => a.DataInicio.Date == dateSelected.Date.Date))
                    {
                        if (p.Categoria != null && p.Categoria.ToUpper().Contains("INTERACT"))
                        {
                            p.Categoria = p.Categoria.ToUpper().Replace("4INTERACTING", "INTERACTING");
                            p.BoolFourTroba = true;
                            p.FourTroba = "\ue900";
                        }
                        // A running activity takes the event's title color when one is set, and
                        // red otherwise; only the first one becomes SelectedAgenda.
                        // SelectedItemList ends as the position of the last entry that matched any
                        // of the three cases.
                        if (p.IsCurrent)
                        {
                            SelectedItemList = index;
                            if (SelectedAgenda == null)
                                SelectedAgenda = p;

                            if (!string.IsNullOrEmpty(EventoAtual.cortitulos))
                            {
                                p.ColorItem = EventoAtual.cortitulos;
                            }
                            else
                            {
                                p.ColorItem = "#FF0000";
                            }

                            p.OpacityCell = 1.0;
                            OnPropertyChanged("SelectedItem");
                        }

                        else if (p.DataInicio > DateTimeOffset.Now)
                        {
                            // Upcoming activity, shown white and opaque. The first upcoming entry
                            // whose day of month equals today's becomes SelectedAgenda if no
                            // running one was found.
                            SelectedItemList = index;
                            p.ColorItem = "#FFFFFF";
                            p.OpacityCell = 1.0;
                            if (p.DataInicio > DateTimeOffset.Now)
                            {
                                if (!isFirst)
                                {

                                    if (p.DataInicio.Day == DateTimeOffset.Now.Day)
                                    {
                                        if (p.ColorItem != "#FF0000")
                                        {
                                            p.ColorItem = "#FFFFFF";
                                            p.OpacityCell = 1.0;
                                            isFirst = true;
                                            if (SelectedAgenda == null)
                                                SelectedAgenda = p;

                                        }
                                    }

                                }

                            }
                        }

                        else if (p.DataTermino < DateTimeOffset.Now)
                        {
                            // Finished activity, greyed and drawn at half opacity. Entries that
                            // are neither current, upcoming nor finished keep their stored color
                            // and opacity.
                            SelectedItemList = index;
                            p.ColorItem = "#CDCDCD";
                            p.OpacityCell = 0.5;

                        }

                        // Missing sponsor logos get a generic image name.
                        if (string.IsNullOrEmpty(p.LogoPatrocinador))
                        {
                            p.LogoPatrocinador = "generica.png";
                        }

                        // IsPat follows CodigoCota: any non-zero quota marks the entry as
                        // sponsored.
                        if (p.CodigoCota == 0)
                        {
                            p.IsPat = false;
                        }
                        else
                        {
                            p.IsPat = true;
                        }

                        // Stored HTML line breaks become newlines for plain-text display.
                        if (!string.IsNullOrEmpty(p.Descricao) && p.Descricao.Contains("<br/>"))
                        {
                            p.Descricao = p.Descricao.Replace("<br/>", Environment.NewLine);
                        }

                        index += 1;
                        ListActivities.Add(p);
                    }


                    if (SelectIndexDatePicker <= 0)
                    {
                        SelectIndexDatePicker = 0;
                    }
                    // Records the picker's position in SelectIndexDatePicker, whose change is
                    // raised below.
                    SelectIndexDatePicker = AgendaPicker.SelectedIndex;

                    // Scrolls with animation to the chosen entry when there is one, otherwise
                    // jumps without animation to the first list item.
                    if (SelectedAgenda != null)
                        lvwAgenda.ScrollTo(SelectedAgenda, position: ScrollToPosition.Start, animated: true);
                    else
                        lvwAgenda.ScrollTo(ListActivities[0], position: ScrollToPosition.Start, animated: false);
                }


                // Change notifications are raised by name after all edits, while LoadingValues is
                // still true.
                OnPropertyChanged("SelectIndexDatePicker");
                OnPropertyChanged("ListActivities");
                OnPropertyChanged("SelectedAgenda");
                OnPropertyChanged("AllActivities");



                LoadingValues = false;

            }

        }
        #endregion

        #region Agenda - LISTVIEW
        /// <summary>
        /// Picker item for one day. ToString gives the text the picker shows: the upper-cased
        /// weekday name in the current culture, a dash, then day/month without leading zeros.
        /// </summary>
        public class EventDate
        {
            public DateTimeOffset Date { get; set; }

            public override string ToString() => Date.ToString("dddd").ToUpper() + " - " + Date.ToString("d/M");
        }
        public Xamarin.Forms.Command<Agenda> ShowDetailAgendaActivitiesCommand { get; }
        /// <summary>
        /// Clears BoolIsDetailSelected even when the argument is null. Only a non-null activity is
        /// pushed to AgendaDetailViewModel, together with this view model's Navigation.
        /// </summary>
        async Task ExecuteDetailAgendaActivitiesCommand(Agenda SelectedActivities)
        {

           
            BoolIsDetailSelected = false;
            if (SelectedActivities != null)
            {
                await PushAsyncModal<AgendaDetailViewModel>(new object[] { SelectedActivities, Navigation });
            }
        }
        #endregion


        /// <summary>
        /// Created on first use and cached in showSelectorsAgendaCommand, so later reads return the
        /// same instance.
        /// </summary>
        public ICommand ShowSelectorsAgendaCommand => showSelectorsAgendaCommand ?? (showSelectorsAgendaCommand = new Command(async () => await ExecuteSelectorsAgendaCommand()));

        /// <summary>
        /// Shows AgendaListSelectionsPage, given this view model, as a popup over the master page's
        /// detail navigation.
        /// </summary>
        private async Task ExecuteSelectorsAgendaCommand()
        {
            var agendaListSelection = new AgendaListSelectionsPage(this);
            await GetMaster().Detail.Navigation?.PushPopupAsync(agendaListSelection);
        }

        ICommand showSelectorsAgendaCommand;
    }

}
