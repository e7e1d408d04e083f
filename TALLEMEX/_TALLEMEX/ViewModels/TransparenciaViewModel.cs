/*
 * Backs a web page view in one of two modes. Built from an event, it composes the event's
 * transparency URL. Given a URL, it becomes a closable web page that, on load, strips every other
 * page from the stack and empties the master menu. Navigated clears the loading flag; closing pops
 * the modal and pushes the prizes page once.
 */
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using _TALLEMEX.Models;


namespace _TALLEMEX.ViewModels
{
    class TransparenciaViewModel : BaseViewModel
    {
        #region ATRIBUTOS
        public bool isloading;
        private bool isClosing = false;
        public string url;
        public string urlDefault;
        public bool IsWebPage = false;
        public bool navigateBack = false;
        #endregion

        #region COMMANDS E CALLBACKS
        /// <summary>
        /// A new Command is built on every read of these properties. Navigated only turns off
        /// IsLoading.
        /// </summary>
        public ICommand NavigatedCommand => new Command(Navigated);

        public ICommand FecharCommand => 
            new Command(async () => await Fechar(), () => IsEnabled);

        public ICommand NavigatedViews =>
            new Command<string>(async x => await NavigatedPage(x));
        #endregion

        #region PROPRIEDADES
        public bool IsLoading
        {
            get { return isloading; }
            set { SetProperty(ref isloading, value); }
        }

        public bool IsClosing
        {
            get { return isClosing; }
            set { SetProperty(ref isClosing, value); }
        }

        public string Url
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }
        public string UrlDefault
        {
            get { return urlDefault; }
            set { SetProperty(ref urlDefault, value); }
        }

        public bool FecharVisible { get; set; } = true;
        #endregion

        #region CONSTRUTORES

        public TransparenciaViewModel(Eventos eventoAtual)
        {
            IsLoading = true;
            var url = "portal.example";
            if(eventoAtual.logotipo.Contains("desenv."))
            {
                url = "desenv.portal.example";
            }
            Url = string.Format("http://{0}/controladora/cio/{1}/redir/transparenciamobile", url, eventoAtual.codigoconvidado);
            UrlDefault = "semana";
        }

        /// <summary>
        /// Direct-URL mode: the close button shows only when fechar is true, and IsClosing arms the
        /// one-time close.
        /// </summary>
        public TransparenciaViewModel(string page, bool fechar = false)
        {
            FecharVisible = fechar;
            IsLoading = true;
            Url = page;
			IsWebPage = true;
            IsClosing = true;
        }
        #endregion

        #region METODOS
        /// <summary>
        /// Carregado url com sucesso
        /// </summary>
        void Navigated()
        {
            IsLoading = false;
        }

        /// <summary>
        /// Fecha paginá e reendenza sempre com página default
        /// </summary>
        async Task Fechar()
        {
            // IsClosing is cleared before popping, so a second tap cannot pop or push again.
            // Nothing happens without a modal on the stack.
            if (IsClosing && this.Navigation != null && this.Navigation.ModalStack.Count > 0)
            {
                IsClosing = false; 
                await this.Navigation.PopModalAsync();
                await this.PushAsync<PremiosVotacoesViewModel>();
                
            }
        }

        /// <summary>
        /// Navegação de páginas direto
        /// </summary>
        /// <param name="page">Nome da páginas, consultar url antes do callback.</param>
        async Task NavigatedPage(string page)
        {
            // Only replaces Url; the bound web view is expected to load the new address.
            Url = page;
            
        }
        #endregion

        #region CALLBACKS

        /// <summary>
        /// Callback da classe
        /// </summary>
        public override async Task LoadAsync()
        {
            // Only in direct-URL mode: every page not bound to this view model is removed, leaving
            // this page alone on the stack.
            if (IsWebPage)
            {
                // Pages are collected first and removed afterwards, so the stack is not changed
                // while it is being enumerated.
                var pages = new System.Collections.Generic.List<Page>();
                
                foreach(var item in Navigation.NavigationStack)
                {
                    if (item.BindingContext != this)
                        pages.Add(item);
                }
                foreach (var i in pages)
                    Navigation.RemovePage(i);

                // When the first page of the main navigation is a MasterDetailPage with a
                // MasterViewModel, its menu is emptied and marked suspended.
                var MPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault() as MasterDetailPage;
                if (MPage != null)
                {
                    var m = (MPage.Master.BindingContext as MasterViewModel);
                    if (m != null)
                    {
                        m.MenuItems.Clear();
                        m.IsMenuSuspend = true;
                    }
                }
            }

        }
        #endregion
    }
}
