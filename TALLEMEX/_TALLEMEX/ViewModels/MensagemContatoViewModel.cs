/*
 * Lists chat contacts from MessageService.ListaContatosBackup in two modes. With search closed it
 * shows only contacts that have a last message, newest first. With search open it shows every
 * contact matching SearchText. Filtrar rebuilds ListaContatos on load, on each search change, on
 * each "ReceiveMessage" notice and when the mode is toggled.
 */
using _TALLEMEX.Abstractions;
using _TALLEMEX.Models;
using _TALLEMEX.Service;
using _TALLEMEX.UI.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace _TALLEMEX.ViewModels
{
    public class MensagemContatoViewModel : BaseViewModel
    {
        #region Properties
        public MessageService MessageService;
        #endregion

        #region Variables
        IEnumerable<Contato> contatosFiltrados;
        string _searchText;
        bool _searchVisible;
        #endregion

        #region TemplateValues
        public ObservableCollection<Contato> ListaContatos { get; set; }
        #endregion

        #region Command's
        public ICommand MensagensCommand => new Command<Contato>(async (Contato contato) => await Mensagens(contato));
        public ICommand ButtonContatosCommand => new Command(async () => await ButtonContatosAsync());
        #endregion

        #region Methods_Public
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                SetProperty(ref _searchText, value);
                // Every change to the search text runs the filter again.
                Filtrar();
            }
        }

        public bool SearchVisible
        {
            get => _searchVisible;
            set
            {
                SetProperty(ref _searchVisible, value);
            }
        }

        public MensagemContatoViewModel() : base()
        {
            MessageService = MessageService.GetInstance(null, HubService);
            // Any incoming message re-sorts the list by running the filter again.
            MessagingCenter.Subscribe<MessageService>(this, "ReceiveMessage", (sender) =>
            {
                Filtrar();
            });
        }

        public override async Task LoadAsync()
        {
            Filtrar();

            // The list is shown before Connect completes.
            LoadingValues = false;
            await MessageService.Connect();
        }

        async Task Mensagens(Contato contato)
        {
            if (contato != null)
            {
                await PushAsync<MensagemViewModel>(MessageService, contato);

                // Coming back from a chat closes search and returns to the recent-conversation
                // view.
                if (SearchVisible)
                {
                    SearchVisible = false;
                    Filtrar();
                }
            }
        }

        async Task ButtonContatosAsync()
        {
            SearchVisible = !SearchVisible;
            ListaContatos.Clear();
            // The emptied list stays for a short pause before Filtrar swaps in the new one.
            await Task.Delay(10);
            Filtrar();
        }

        #endregion

        #region Methods_Private
        void Filtrar()
        {
            if (SearchVisible)
            {
                // An empty search matches every contact. Name and fantasy name are both compared
                // after RemoveAccents and ToUpper, so "ana" finds "Ana Maria".
                contatosFiltrados = MessageService.ListaContatosBackup.Where(c => (string.IsNullOrEmpty(SearchText) ||
                UtilsStrings.RemoveAccents(c.NomePessoa).ToUpper().Contains(UtilsStrings.RemoveAccents(SearchText).ToUpper()) || UtilsStrings.RemoveAccents(c.NomeFantasia).ToUpper().Contains(UtilsStrings.RemoveAccents(SearchText).ToUpper())));
            }
            else
            {
                // Contacts whose last message text is empty are hidden, and the rest are ordered
                // by that message's DataEnvio, newest first.
                contatosFiltrados = MessageService.ListaContatosBackup.Where(c => !string.IsNullOrEmpty(c.LastMessage.Texto));
                contatosFiltrados = contatosFiltrados.OrderByDescending(c => c.LastMessage.DataEnvio);
            }

            // A new collection is made each time, so the change must be raised by hand.
            ListaContatos = new ObservableCollection<Contato>(contatosFiltrados);
            OnPropertyChanged("ListaContatos");
        }
        #endregion
    }
}
