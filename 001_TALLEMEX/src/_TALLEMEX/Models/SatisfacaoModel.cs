/*
 * The event's satisfaction survey ("data").
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class SatisfacaoModel : ModelBackup
    {
        public string textoapresentacao { get; set; }
    }
}
