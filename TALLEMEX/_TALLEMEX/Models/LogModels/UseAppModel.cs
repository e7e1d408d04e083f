/*
 * Pairs a page name with a use count, as a ModelBackup-derived record.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models.LogModels
{
    public class UseAppModel: ModelBackup
    {
        public int CountUsedThis { get; set; }
        public string PageNameUsedThis { get; set; }
    }
}
