/*
 * The sponsor quotas of one quota type, in display order.
 */
using System.Collections.Generic;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class PatrocinadoresAgrupados : ModelBackup
    {
        public List<Cota> cotas { get; set; }
        public string nometipocota { get; set; }
        public int ordem { get; set; }
    }
}
