/*
 * Whether a chat message push arrived since the messages were last read.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Services
{
    public class MessageReceived : ModelBackup
    {
        public bool IsReceivedPush { get; set; }
    }
}
