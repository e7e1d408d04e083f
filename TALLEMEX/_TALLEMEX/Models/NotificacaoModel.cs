/*
 * The push request posted to the notification hub.
 */

namespace _TALLEMEX.Models
{
    /// <summary>
    /// A plain class with no base type and no logic, made of settable string properties plus one
    /// integer, idmodel.
    /// </summary>
    public class NotificacaoModel
    {
        public string title { get; set; }
        public string titulont { get; set; }
        public string message { get; set; }
        public string submessagent { get; set; }
        public string typeofnotificationnt { get; set; }
        public string AbrirPagina { get; set; }
        /// <summary>
        /// usersremove and userssends are each a single string, so more than one user has to fit in
        /// one value.
        /// </summary>
        public string usersremove { get; set; }
        public string userssends { get; set; }
        public string Eventname { get; set; }
        public string Eventcode { get; set; }
        public int idmodel { get; set; }
    }
}
