/*
 * Represents one chat message that the UI can bind to. Marking it read updates its status text and
 * raises a change notification. It also broadcasts "UnreadMessages" through MessagingCenter with
 * the message as sender.
 */
using System;
using Xamarin.Forms;

namespace _TALLEMEX.Models
{
    public class Mensagem : BindableObject
    {
        public int IdMensagem { get; set; } = new int();
        public string Texto { get; set; }
        public bool IsSender { get; set; }
        public DateTime DataEnvio { get; set; }
        public bool lida;
        /// <summary>
        /// Setting false keeps any earlier Status. The broadcast is sent on every set, even when
        /// the value does not change.
        /// </summary>
        public bool Lida
        {
            get
            {
                return lida;
            }
            set
            {
                lida = value;
                if (value)
                {
                    Status = "lida";
                }
                OnPropertyChanged("Lida");
                MessagingCenter.Send(this, "UnreadMessages");
            }
        }

        public string status;
        public string Status
        {
            // A null status reads as "enviada", so a new message shows that until Status or Lida
            // is set.
            get
            {
                if (status != null)
                    return status;
                return "enviada";
            }
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }

        public int CodigoUsuario { get; set; }
        public int CodigoDestinatario { get; set; }
        public Contato Contato { get; set; }
    }
}
