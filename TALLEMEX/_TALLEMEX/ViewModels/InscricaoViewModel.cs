/*
 * Holds the address of the guest's mobile registration page and a loading flag. The constructor
 * builds the address from the event's codigoconvidado and picks the host from the event's
 * logotipo. IsLoading stays true from construction until NavigatedCommand runs Navigated.
 */
using _TALLEMEX.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    class InscricaoViewModel : BaseViewModel
    {
        #region ATRIBUTOS
        bool isloading;
        string url;
        #endregion

        public ICommand NavigatedCommand => new Command(Navigated);

        #region PROPRIEDADES
        public bool IsLoading
        {
            get => isloading;
            set => SetProperty(ref isloading, value);
        }

        public string Url
        {
            get => url;
            set => SetProperty(ref url, value);
        }
        #endregion

        /// <summary>
        /// Página de inscrição do convidado no portal, no mesmo servidor da página de transparência.
        /// </summary>
        public InscricaoViewModel(Eventos eventoAtual)
        {
            IsLoading = true;
            // The alternative host below is used only when logotipo contains the marker checked
            // next. A null logotipo keeps this one.
            var host = "portal.example";
            if (eventoAtual.logotipo != null && eventoAtual.logotipo.Contains("desenv."))
            {
                host = "desenv.portal.example";
            }
            // Requires a non-null event, since both logotipo and codigoconvidado are read here.
            Url = string.Format("http://{0}/controladora/cio/{1}/redir/inscricaomobile", host, eventoAtual.codigoconvidado);
        }

        void Navigated()
        {
            IsLoading = false;
        }
    }
}
