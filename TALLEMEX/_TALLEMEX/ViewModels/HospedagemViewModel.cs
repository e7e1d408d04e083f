/*
 * Shows the user's transport and lodging for the event and the agency contact. LoadAsync fetches a
 * Hospedagens record and replaces a null result with an empty one. It then derives three
 * visibility flags (flight, lodging, hotel map) and a translated notice that appears only when
 * there is neither flight nor lodging. The contact texts and commands share the two constants, so
 * the displayed values always match what the commands open.
 */
using _TALLEMEX.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class HospedagemViewModel : BaseViewModel
    {
        #region ATRIBUTOS
        //Contato da agência de turismo oficial do evento
        const string EmailAgencia = "eventos@rotaclara.example";
        const string TelefoneAgencia = "+551130000000";

        Hospedagens hospedagemHub;
        bool isVisibleVoo;
        bool isVisibleHospedagem;
        bool isVisibleMapa;
        string textoTransporte;
        #endregion

        #region PROPRIEDADES
        public Hospedagens HospedagemHub
        {
            get => hospedagemHub;
            set => SetProperty(ref hospedagemHub, value);
        }

        public bool IsVisibleVoo
        {
            get => isVisibleVoo;
            set => SetProperty(ref isVisibleVoo, value);
        }

        public bool IsVisibleHospedagem
        {
            get => isVisibleHospedagem;
            set => SetProperty(ref isVisibleHospedagem, value);
        }

        public bool IsVisibleMapa
        {
            get => isVisibleMapa;
            set => SetProperty(ref isVisibleMapa, value);
        }

        public string TextoTransporte
        {
            get => textoTransporte;
            set => SetProperty(ref textoTransporte, value);
        }

        public string ViaEmail => "E-mail: " + EmailAgencia;

        public string ViaTelefone => "Telefone: " + TelefoneAgencia;
        #endregion

        #region COMMANDS
        /// <summary>
        /// The expression body builds a new Command on every read, unlike a cached field.
        /// </summary>
        public ICommand EmailViaCommand => new Command(() => Device.OpenUri(new Uri("mailto:" + EmailAgencia)));

        public ICommand TelefoneViaCommand => new Command(() => PhoneDialer.Open(TelefoneAgencia));
        #endregion

        public HospedagemViewModel()
        {
            // Gives the bindings an empty object before LoadAsync completes.
            HospedagemHub = new Hospedagens();
        }

        public override async Task LoadAsync()
        {
            LoadingValues = true;

            var hospedagem = await HubService.GetDataHospedagemAsync();
            HospedagemHub = hospedagem ?? new Hospedagens();

            // Either date is enough. For example, a record with only an arrival date shows the
            // flight section.
            IsVisibleVoo = HospedagemHub.DataTransporteChegada != null || HospedagemHub.DataTransporteSaida != null;
            IsVisibleHospedagem = HospedagemHub.DataHospedagem != null;
            // The && stops before DataHospedagem is read when it is null, so a user without
            // lodging never reaches mapahotel.
            IsVisibleMapa = IsVisibleHospedagem && !string.IsNullOrEmpty(HospedagemHub.DataHospedagem.mapahotel);
            // A user with only flight data gets an empty notice; a user with neither flight nor
            // lodging gets the translated text.
            TextoTransporte = IsVisibleVoo || IsVisibleHospedagem
                ? string.Empty
                : TranslateString.TranslateText("Ainda não há voo, transfer ou hospedagem cadastrados para você neste evento.");

            LoadingValues = false;
        }
    }
}
