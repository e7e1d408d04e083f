/*
 * The screen shown when the event has no survey open.
 */
using System.Windows.Input;
using _TALLEMEX.View;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class SatisfacaoIndisponivelViewModel : BaseViewModel
    {
        public string Message { get; set; }

        public ICommand VoltarHomeCommand { get; }

        public SatisfacaoIndisponivelViewModel()
        {
            // The message is set only once, in the constructor, and Message raises no change
            // notification, so it stays in the language selected when the view model was built.
            Message = TranslateString.TranslateText("A pesquisa de satisfação não está disponível.");
            VoltarHomeCommand = new Command(async () => await PushAsync<DetailPage>(typeof(DetailPage), EventoAtual));
        }
    }
}
