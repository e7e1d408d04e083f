using _TALLEMEX.Models;

namespace _TALLEMEX.ViewModels
{
    /// <summary>
    /// Informações gerais dos eventos Insight e virtuais: a mesma lista de atividades técnicas do evento.
    /// </summary>
    public class InformacoesGeraisViewModel : AtividadesTecnicasViewModel
    {
        public InformacoesGeraisViewModel(Eventos eventoAtual) : base(eventoAtual)
        {
        }
    }
}
