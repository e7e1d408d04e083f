/*
 * Whether a notification push arrived since the notifications list was last read.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Services
{
    public class NotifyModelReceived : ModelBackup
    {
        public bool IsReceivedPush { get; set; }
    }
}
