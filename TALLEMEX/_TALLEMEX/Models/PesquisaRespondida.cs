/*
 * Whether the user already answered the survey.
 */

namespace _TALLEMEX.Models
{
    public class PesquisaRespondida
    {
        public bool pesquisarespondida { get; set; }
    }
}
