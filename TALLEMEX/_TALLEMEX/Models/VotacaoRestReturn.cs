/*
 * Reply shape holding a message text and a boolean status flag.
 */
namespace _TALLEMEX.Models
{
    public class VotacaoRestReturn
    {
        public string message { get; set; }
        public bool status { get; set; }
    }
}
