/*
 * The reply of the SMS gateway's send call, kept as it came.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class SendSMSModel : ModelBackup
    {
    }
}
