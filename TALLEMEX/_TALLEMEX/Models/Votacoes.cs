/*
 * One award and its candidates; datainicio/datatermino are "yyyy-MM-dd HH:mm:ss".
 */
using System.Collections.Generic;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// A ModelBackup-derived award record that holds its candidates in concorrentes.
    /// </summary>
    public class Votacoes : ModelBackup
    {
        public int codigopremiacao { get; set; }
        public string titulo { get; set; }
        public string descricao { get; set; }
        public string imagem { get; set; }
        public int fase { get; set; }
        public int quantidadeexigidavotos { get; set; }
        /// <summary>
        /// Start and end are kept as strings, so comparing them with a time needs parsing in that
        /// format first.
        /// </summary>
        public string datainicio { get; set; }
        public string datatermino { get; set; }
        public List<Concorrente> concorrentes { get; set; }
    }
}
