/*
 * Builds and drives the side menu of the master-detail shell. It reads the current event from
 * HubService, picks the header colour and logo, fills MenuItems from one of several menu builders
 * chosen by event type and active state, and turns taps into page pushes. LoadAsync sets the
 * header state and then calls ShowMenu. ShowMenu may replace MenuItems with a new collection, so
 * it raises the MenuItems and EventColor changes itself at the end. The drawer page and ListView
 * given to the constructor are kept so the commands can close the drawer and clear the list
 * selection.
 */
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.Services;
using _TALLEMEX.UI.Menu;
using _TALLEMEX.View;
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class MasterViewModel : BaseViewModel
    {
        INavigation navigation;
        /// <summary>
        /// Last saved Login, read once in the constructor. LoadAsync reads codigousuario from it
        /// directly, so a saved Login is expected to exist, and the settings command passes it on.
        /// </summary>
        public Login login;
        bool imageNoEvent;
        /// <summary>
        /// Starts true; LoadAsync turns it off when the saved login has user code 0, and nothing
        /// here turns it back on.
        /// </summary>
        bool acompanhante = true;
        MasterDetailPage pageMasterMenu;
        ListView MasterMenu;
        /// <summary>
        /// Re-entry guard for ExecuteConfiguracoesPageCommand, so a second tap while the settings
        /// push is running does nothing.
        /// </summary>
        bool loading;

        /// <summary>
        /// Set from outside; when true, LoadAsync and ShowMenu show the inactive header and
        /// ShowMenu empties the menu even if an event is loaded.
        /// </summary>
        public bool IsMenuSuspend;

        public ObservableCollection<MasterPageItem> MenuItems { get; set; }

        public ICommand ShowConfiguracoesCommand { get; }
        public ICommand ShowSelectedMenuItemCommand { get; }
        public ICommand ShowTrocarEventosCommand { get; }
        public ICommand ShowContatosCommand { get; }
        public CachedImage logo { get; set; }

        public bool ImageNoEvent
        {
            get => imageNoEvent;
            set
            {
                SetProperty(ref imageNoEvent, value);
            }
        }
        public bool Acompanhante
        {
            get => acompanhante;
            set
            {
                SetProperty(ref acompanhante, value);
            }
        }

        /// <summary>
        /// The event ShowMenu last built the menu for; it can be null when there is no current
        /// event.
        /// </summary>
        public Eventos eventoMenuAtual { get; set; }

        public MasterViewModel(INavigation nav, MasterDetailPage page, ListView listview)
        {
            MasterMenu = listview;
            pageMasterMenu = page;

            // EventoAtual, EventColor and EventLogo are inherited; this first read lets the
            // commands use the event before LoadAsync runs.
            EventoAtual = HubService.EventoAtual();

            eventoMenuAtual = new Eventos();
            MenuItems = new ObservableCollection<MasterPageItem>();
            // Each of these commands checks IsEnabled before running, so the view disables them
            // while it is false; the selection command has no such check.
            ShowConfiguracoesCommand = new Command(async () => await ExecuteConfiguracoesPageCommand(), () => IsEnabled);
            ShowTrocarEventosCommand = new Command(async () => await ExecuteTrocarEventosPageCommand(), () => IsEnabled);
            ShowContatosCommand = new Command(async () => await ExecuteShowContatosCommand(), () => IsEnabled);
            ShowSelectedMenuItemCommand = new Command<MasterPageItem>(ExecuteSelectedMenuItemCommand);

            login = serviceBackup.ReadLastBackup<Login>();

            navigation = nav;

            // Fallback so the header never binds to an empty logo before LoadAsync sets the real
            // one.
            if (string.IsNullOrEmpty(EventLogo))
            {
                EventLogo = "inativo.png";
            }
        }

        async Task ExecuteShowContatosCommand()
        {
            // Closes the drawer before navigating on every platform but UWP, where IsPresented is
            // left as it is; the other commands do the same.
            if (Device.RuntimePlatform != Device.UWP)
            {
                pageMasterMenu.IsPresented = false;
            }

            await PushAsync<ContatosViewModel>(EventoAtual);
        }

        public override async Task LoadAsync()
        {
            if (login.codigousuario == 0)
            {
                Acompanhante = false;
            }

            // Re-read on every load so that a switched event shows up in the header and menu.
            EventoAtual = HubService.EventoAtual();

            // No event, an event with code 0, or a suspended menu all give the black header and
            // inactive logo; otherwise the event's title colour and logo are used.
            if (EventoAtual == null || EventoAtual.codigoevento == 0 || IsMenuSuspend)
            {
                ImageNoEvent = true;
                EventColor = "#000000";
                EventLogo = "inativo.png";
            }
            else
            {
                ImageNoEvent = false;
                EventColor = EventoAtual.cortitulos;
                EventLogo = EventoAtual.logotipo;
            }
            ShowMenu(EventoAtual);
            // ShowMenu is async void and returns at its first await, so this can run before the
            // menu is built; ShowMenu raises EventColor again when it finishes.
            OnPropertyChanged("EventColor");
        }

        /// <summary>
        /// Rebuilds MenuItems for the given event. Active events get MenuEvent and inactive ones
        /// MenuPreEvent, except type 3140, which mostly uses MenuVirtualEd, and types 3084, 3144
        /// and 3147, which use MenuInsightEvent in both states. Callers cannot await it.
        /// </summary>
        public async void ShowMenu(Eventos EventoAtual)
        {
            MenuItems.Clear();
            eventoMenuAtual = EventoAtual;
            // Starts in the inactive state; the checks at the end set the final value from what
            // the menu ended up holding.
            ImageNoEvent = true;

            // DataInicio.Year > 1 rules out an unset date, since DateTime.MinValue has year 1.
            if (EventoAtual != null && EventoAtual.DataInicio.Year > 1 && EventoAtual.DataInicio.Date.AddMonths(-1).Month > 0 && EventoAtual.eventoAtivo)
            {
                if (EventoAtual.tipoevento == 3140)
                {
                    MenuVirtualEd menuVirtualEd = new MenuVirtualEd();
                    var listaMenu = await menuVirtualEd.GetItems(EventoAtual);
                    // Builders that return a list replace the collection instead of filling it, so
                    // the view only sees the new items through the MenuItems change raised at the
                    // end.
                    MenuItems = new ObservableCollection<MasterPageItem>(listaMenu);
                }
                else if (EventoAtual != null && (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 || EventoAtual.tipoevento == 3147))
                {
                    MenuInsightEvent menuInsightEvent = new MenuInsightEvent();
                    var listaMenu = await menuInsightEvent.GetItems(EventoAtual);
                    MenuItems = new ObservableCollection<MasterPageItem>(listaMenu);
                }
                else
                {
                    MenuEvent menuEvent = new MenuEvent();

                    foreach (MasterPageItem item in menuEvent.GetItems(EventoAtual))
                    {
                        // Items that open InteractMultiploPage are flagged to show the FourTroba
                        // glyph.
                        if (item.PageSelected == typeof(InteractMultiploPage))
                        {
                            item.BoolFourTroba = true;
                            item.FourTroba = "\uE900";
                        }

                        MenuItems.Add(item);

                        // Guests whose saved type is "executivo" lose the InteractMultiploPage
                        // item right after it is added; other items stay. The backup is read again
                        // for each item.
                        DadosPessoais dados = serviceBackup.ReadLastBackup<DadosPessoais>();
                        if (item.PageSelected == typeof(InteractMultiploPage) && dados != null && dados.tipoconvidado == "executivo")
                        {
                            MenuItems.Remove(item);
                        }
                    }
                }
            }
            else
            {
                if (EventoAtual != null && EventoAtual.tipoevento == 3140)
                {
                    if (EventoAtual.DataInicio.Year > 1 && EventoAtual.DataInicio.Date.AddMonths(-1).Month > 0 && EventoAtual.tipoevento != 3084 && EventoAtual.tipoevento == 3147 && !EventoAtual.eventoAtivo)
                    {
                        MenuPreEvent menuEvent = new MenuPreEvent();

                        foreach (MasterPageItem item in menuEvent.GetItems(EventoAtual))
                        {
                            if (item.PageSelected == typeof(InteractMultiploPage))
                            {
                                item.BoolFourTroba = true;
                                item.FourTroba = "\uE900";
                            }
                            MenuItems.Add(item);
                        }
                    }
                    else
                    {
                        MenuVirtualEd menuVirtualEd = new MenuVirtualEd();
                        var listaMenu = await menuVirtualEd.GetItems(EventoAtual);
                        MenuItems = new ObservableCollection<MasterPageItem>(listaMenu);
                    }
                }
                else if (EventoAtual != null && (EventoAtual.tipoevento == 3084 || EventoAtual.tipoevento == 3144 || EventoAtual.tipoevento == 3147))
                {
                    MenuInsightEvent menuInsightEvent = new MenuInsightEvent();
                    var listaMenu = await menuInsightEvent.GetItems(EventoAtual);
                    MenuItems = new ObservableCollection<MasterPageItem>(listaMenu);
                }
                else if (EventoAtual != null)
                {
                    MenuPreEvent menuEvent = new MenuPreEvent();

                    foreach (MasterPageItem item in menuEvent.GetItems(EventoAtual))
                    {
                        if (item.PageSelected == typeof(InteractMultiploPage))
                        {
                            item.BoolFourTroba = true;
                            item.FourTroba = "\uE900";
                        }
                        MenuItems.Add(item);
                    }
                }
            }

            // Whatever the builders produced is thrown away when there is no event, its code is 0,
            // or the menu is suspended.
            if (EventoAtual != null && EventoAtual.codigoevento > 0 && !IsMenuSuspend)
            { }
            else
            {
                MenuItems.Clear();
            }

            // Example: an event with codigoevento 0 ends here with an empty menu, a black header
            // and, if the logo control is set, the inactive image reloaded.
            if (MenuItems.Count <= 0 || IsMenuSuspend)
            {
                ImageNoEvent = true;
                EventColor = "#000000";
                if (logo != null)
                {
                    logo.Source = "inativo.png";
                    logo.ReloadImage();
                }
            }
            else
            {
                ImageNoEvent = false;
            }

            DadosPessoais dadosPessoais = serviceBackup.ReadLastBackup<DadosPessoais>();
            if (dadosPessoais != null && dadosPessoais.tipoconvidadocodigo == 1732)  // Revisor
            {
                // Removes the first item whose title contains "Atividades"; when none matches,
                // Remove gets null and the list is unchanged.
                MasterPageItem item = MenuItems.FirstOrDefault(x => x.Title.Contains("Atividades"));
                MenuItems.Remove(item);
            }
            // Needed because MenuItems has a plain setter and may have been replaced by a new
            // collection above.
            OnPropertyChanged("MenuItems");
            OnPropertyChanged("EventColor");
        }

        async Task ExecuteConfiguracoesPageCommand()
        {
            if (Device.RuntimePlatform != Device.UWP)
            {
                pageMasterMenu.IsPresented = false;
            }

            // loading is cleared after the awaited push at the end, whether or not a page was
            // pushed.
            if (!loading)
            {
                loading = true;
                var master = GetMaster();
                // When GetMaster yields no MasterPage, nothing is pushed and only the drawer
                // closes.
                MasterPage masterPage = master?.Master as MasterPage;
                if (masterPage != null)
                {
                    // The settings button is disabled here and not re-enabled in this method.
                    masterPage.botaoConfig.IsEnabled = false;

                    var Fraterno = serviceBackup.ReadLastBackup<Fraterno>();

                    // Saved points of 0 or less trigger a new ranking fetch from HubService; the
                    // page gets 0 points when that returns null.
                    if (Fraterno.pontos <= 0)
                    {
                        Fraterno = await HubService.GetFraternoUserRankingAsync();
                    }

                    await PushAsync<ConfiguracoesViewModel>(master, login, Fraterno?.pontos ?? 0);
                }
            }
            loading = false;
        }

        async Task ExecuteTrocarEventosPageCommand()
        {
            if (Device.RuntimePlatform != Device.UWP)
            {
                pageMasterMenu.IsPresented = false;
            }

            await PushAsync<TrocarEventosViewModel>();
        }

        /// <summary>
        /// Turns a tapped menu item into navigation: it closes the drawer, clears the selection,
        /// then pushes a new instance of the item's page type.
        /// </summary>
        async void ExecuteSelectedMenuItemCommand(MasterPageItem item)
        {
            if (item != null)
            {
                if (Device.RuntimePlatform != Device.UWP)
                {
                    pageMasterMenu.IsPresented = false;
                }

                // Clearing the selection lets the same row be tapped again and keeps it from
                // staying highlighted.
                MasterMenu.SelectedItem = null;

                // Picks up an event that became current after construction.
                if (EventoAtual == null && HubService.EventoAtual() != null)
                {
                    EventoAtual = HubService.EventoAtual();
                }

                // PageSelected must be a Page type with a public parameterless constructor;
                // otherwise Activator throws, or the cast yields null.
                var page = Activator.CreateInstance(item.PageSelected) as Page;

                if (item.PageSelected == typeof(AgendaPage))
                {
                    // The agenda page gets the extra argument 0.
                    await PushAsync<AgendaPage>(page.GetType(), 0);
                }
                else if (item.PageSelected == typeof(DetailPage) ||
                         item.PageSelected == typeof(ParticipantesPage) ||
                         item.PageSelected == typeof(CertificadoPage) ||
                         item.PageSelected == typeof(InscricaoPage) ||
                         item.PageSelected == typeof(TransparenciaPage) ||
                         item.PageSelected == typeof(InformacoesPage) ||
                         item.PageSelected == typeof(EnsalamentoPage) ||
                         item.PageSelected == typeof(EmpresasParceirasPage) ||
                         item.PageSelected == typeof(InformacoesGeraisPage) ||
                         item.PageSelected == typeof(QrCodeScanPage) ||
                         item.PageSelected == typeof(AtividadesTecnicasPage) ||
                         item.PageSelected == typeof(ParticipantesAgrupadosPage) ||
                         item.PageSelected == typeof(DetailPatrocinadorPage))
                {
                    // These pages get the current event as an argument when one exists.
                    if (EventoAtual != null)
                    {
                        await PushAsync<DetailPage>(page.GetType(), EventoAtual);
                    }
                    else
                    {
                        await PushAsync<DetailPage>(page.GetType());
                    }
                }
                else
                {
                    await PushAsync<DetailPage>(page.GetType());
                }

                // After pushing a DetailPage or InformacoesPage, the page and the detail
                // navigation stack are passed to ClearMain.
                if (page.GetType() == new DetailPage().GetType() || page.GetType() == new InformacoesPage().GetType())
                {
                    ClearMain(page, pageMasterMenu.Detail.Navigation);
                }
            }
        }
    }
}
