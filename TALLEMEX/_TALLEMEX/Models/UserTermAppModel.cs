/*
 * The user's acceptance of the terms of use; id above 0 means accepted.
 */
using System;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class UserTermAppModel : ModelBackup
    {
        public int id { get; set; }
        public int codigousuario { get; set; }
        public int codigoevento { get; set; }
        public DateTime datareport { get; set; }
        public string deviceinfo { get; set; }
        public string ipuser { get; set; }
    }
}
