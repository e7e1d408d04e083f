/*
 * The event's "sobre" reply: its description and its information text (HTML).
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class InformacoesEvento : ModelBackup
    {
        public string descricao { get; set; }
        public string informacaotexto { get; set; }
    }
}
