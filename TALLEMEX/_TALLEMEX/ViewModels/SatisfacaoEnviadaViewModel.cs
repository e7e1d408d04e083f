/*
 * The screen after the survey is sent: the certificate, when the event has one, and back home.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using _TALLEMEX.View;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class SatisfacaoEnviadaViewModel : BaseViewModel
    {
        bool certificado;
        public bool Certificado
        {
            get => certificado;
            set => SetProperty(ref certificado, value);
        }

        public ICommand BaixarCertificadoCommand { get; }
        public ICommand VoltarHomeCommand { get; }

        public SatisfacaoEnviadaViewModel()
        {
            // The command does not check Certificado; it passes EventoAtual to the certificate
            // screen whether or not that event has a certificate.
            BaixarCertificadoCommand = new Command(async () => await PushAsync<CertificadoViewModel>(EventoAtual));
            VoltarHomeCommand = new Command(async () => await PushAsync<DetailPage>(typeof(DetailPage), EventoAtual));
        }

        public override Task LoadAsync()
        {
            // A null event gives false instead of throwing; an event whose certificado is true
            // gives true.
            Certificado = EventoAtual != null && EventoAtual.certificado;
            // Nothing is awaited here, so the load finishes at once with a completed task.
            return Task.CompletedTask;
        }
    }
}
