using System;
using System.Linq;
using FFImageLoading.Forms;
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

        // Handlers of the XAML multiple-choice template, which the constructor replaces by the
        // code-built checkbox rows: a tapped alternative is marked like a checkbox, and the button
        // collapses or shows the texts beside it.
        void ListaAlternativasTapped(object sender, ItemTappedEventArgs e)
        {
            ViewModel?.CheckBoxCommand.Execute(e.Item);
        }

        void RecolherAlternativas(object sender, EventArgs e)
        {
            foreach (var label in ((Grid)((Xamarin.Forms.View)sender).Parent).Children.OfType<Label>())
                label.IsVisible = !label.IsVisible;
        }
    }
}
