/*
 * Chooses the list cell template for a question item from its tipopergunta value. Categorical
 * score, single-choice and multiple-choice questions each get their own template, and every other
 * type falls back to DescritivaTemplate.
 */
using _TALLEMEX.Models;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    class PerguntaDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AlternativaTemplate { get; set; }
        public DataTemplate MultiplaEscolhaTemplate { get; set; }
        public DataTemplate DescritivaTemplate { get; set; }
		public DataTemplate NotaTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The direct cast throws if the list holds anything other than Itens.
            Itens Pergunta = (Itens)item;

			if (Pergunta.tipopergunta == (int)PesquisaTiposPergunta.NotaCategorica)
			{
				return NotaTemplate;
			}
			else
			if (Pergunta.tipopergunta == (int)PesquisaTiposPergunta.MultiplaEscolhaUnica)
            {
                return AlternativaTemplate;
            }
            else
            if (Pergunta.tipopergunta == (int)PesquisaTiposPergunta.MultiplaEscolhaMultipla)
            {
                return MultiplaEscolhaTemplate;
            }
            // Reached for any type not matched above, including values outside the enum.
            return DescritivaTemplate;
        }
    }
}
