/*
 * The event's "sobre" reply.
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
