/*
 * Whether the mailing of an event was downloaded, when and where.
 */
using System;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class MailingCheckModel : ModelBackup
    {
        public int idEvent { get; set; }
        public bool DownloadedMailing { get; set; }
        public DateTimeOffset DateDownload { get; set; }
        public string path { get; set; }
    }
}
