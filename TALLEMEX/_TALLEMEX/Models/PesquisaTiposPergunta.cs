/*
 * The survey's question types, as the server's tipopergunta codes.
 */
namespace _TALLEMEX.Models
{
    public enum PesquisaTiposPergunta
    {
        MultiplaEscolhaUnica = 1,
        MultiplaEscolhaMultipla,
        NotaCategorica
    }
}
