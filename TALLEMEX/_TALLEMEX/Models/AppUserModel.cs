/*
 * The user's company administration code.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class AppUserModel : ModelBackup
    {
        public int CodigoUsuario { get; set; }
        public int administracaoempresa { get; set; }
    }
}
