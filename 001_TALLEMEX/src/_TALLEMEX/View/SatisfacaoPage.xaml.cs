using _TALLEMEX.UI.Controls;
using _TALLEMEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SatisfacaoPage : BasePage
    {
        SatisfacaoViewModel ViewModel => BindingContext as SatisfacaoViewModel;
        public SatisfacaoPage()
        {
            InitializeComponent();
            // The rows of a ListView are cells: the options with several answers, the written
            // answers and the question titles come from the templates built in code.
            var perguntas = (PerguntaDataTemplateSelector)Resources["PerguntaDataTemplateSelector"];
            perguntas.MultiplaEscolhaTemplate = new DataTemplate(() => new SatisfacaoItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
            perguntas.DescritivaTemplate = CreateRespostaDescritivaTemplate();
            var grupos = (PesquisaDataTemplateSelector)Resources["PesquisaDataTemplateSelector"];
            grupos.PerguntaTemplate = CreatePerguntaTemplate();
            grupos.Pergunta2Template = CreatePerguntaSemiBoldTemplate();
            BindingContext = ViewModel;
        }
    }
}
