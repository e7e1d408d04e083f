/*
 * Whether this is the user's first access to the card screen.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class AcessAppRequests : ModelBackup
    {
        public bool firstAcess { get; set; }
    }
}
