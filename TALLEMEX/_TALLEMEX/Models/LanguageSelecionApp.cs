/*
 * A language the app offers, with its flag, and whether it is chosen.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class LanguageSelecionApp : ModelBackup
    {
        public string Country { get; set; }
        public string Flag { get; set; }
        public string LanguageSelected { get; set; }
        public bool IsSelected { get; set; }
    }
}
