/*
 * One day of activities inside a ListViewAtividades group.
 */
using System.Collections.Generic;

namespace _TALLEMEX.Models
{
    public class Atividade
    {
        public string TitleAtv { get; set; }
        public List<AtividadeDetails> Atividades { get; set; }
    }
}
