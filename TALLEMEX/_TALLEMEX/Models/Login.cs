/*
 * The signed-in user as the login calls return it, with the event the login carries.
 */
using System;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class Login : ModelBackup
    {
        public string Token { get; set; }
        public int codigousuario { get; set; }
        public int codigoconvidado { get; set; }
        public string emailusuario { get; set; }
        public string nome { get; set; }
        public string apelido { get; set; }
        public string cpf { get; set; }
        public DateTime datalogin { get; set; }
        public Eventos evento { get; set; }
    }
}
