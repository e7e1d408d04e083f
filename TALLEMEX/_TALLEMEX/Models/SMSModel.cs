/*
 * The token of the SMS gateway.
 */

namespace _TALLEMEX.Models
{
    public class SMSModel
    {
        public string access_token { get; set; }
    }
}
