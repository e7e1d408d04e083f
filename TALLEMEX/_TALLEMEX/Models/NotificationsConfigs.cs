/*
 * The user's notification settings.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// Four independent flags on a ModelBackup-derived record, each false until set, as bool
    /// auto-properties start.
    /// </summary>
    public class NotificationsConfigs : ModelBackup
    {
        public bool receivednotificationsaccept { get; set; }
        public bool exchangecardaccept { get; set; }
        public bool exchangemessagesaccept { get; set; }
        public bool warningseventaccept { get; set; }
    }
}
