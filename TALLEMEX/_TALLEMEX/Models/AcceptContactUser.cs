/*
 * What the user lets others see when cards are exchanged; codigousuario 0 means not set yet.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class AcceptContactUser : ModelBackup
    {
        public int codigousuario { get; set; }
        public bool emailaccept { get; set; }
        public bool phoneaccept { get; set; }
        public bool exchangecardaccept { get; set; }
    }
}
