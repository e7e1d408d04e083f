/*
 * The device's push registration token.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class PushModel : ModelBackup
    {
        public string TokenPush { get; set; }
    }
}
