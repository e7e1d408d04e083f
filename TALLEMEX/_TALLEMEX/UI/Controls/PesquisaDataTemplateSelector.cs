/*
 * Chooses the template for a question group. Groups whose type is at least the single-choice value
 * and below the categorical-score value get Pergunta2Template, and all others get
 * PerguntaTemplate.
 */
using _TALLEMEX.Models;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    class PesquisaDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PerguntaTemplate { get; set; }
        public DataTemplate Pergunta2Template { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The as cast yields null for items that are not groups, and those items fall through
            // to PerguntaTemplate.
            ListViewGroupPerguntas Grupo = item as ListViewGroupPerguntas;

            if (Grupo != null && (Grupo.TipoPergunta >= (int)PesquisaTiposPergunta.MultiplaEscolhaUnica && Grupo.TipoPergunta < (int)PesquisaTiposPergunta.NotaCategorica))
            {
                return Pergunta2Template;
            }
            return PerguntaTemplate;
        }
    }
}
