/*
 * Pairs a page name with a use count, as a ModelBackup-derived record.
 */
using TALLEMEX.Service;

namespace TALLEMEX.Models.LogModels
{
    public class UseAppModel: ModelBackup
    {
        public int CountUsedThis { get; set; }
        public string PageNameUsedThis { get; set; }
    }
}
