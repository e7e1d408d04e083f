/*
 * The reply of the SMS login: token, code sent and the user's data.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class SMSUserModel : ModelBackup
    {
        public string access_token { get; set; }
        public int codigo { get; set; }
        public DadosPessoais dados { get; set; }
    }
}
