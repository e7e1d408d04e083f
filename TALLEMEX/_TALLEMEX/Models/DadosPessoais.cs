/*
 * Holds a user's profile, address and card colours as received in JSON. Json.NET builds it through
 * the marked constructor, which fills the street fields and derives endereco and nomecracha, then
 * sets the remaining properties by name. The two colour properties split cartaocor on a comma and
 * turn bare six-digit hex values into colour strings prefixed with "#".
 */
using _TALLEMEX.Service;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace _TALLEMEX.Models
{
    public class DadosPessoais : ModelBackup
    {
        public int codigousuario { get; set; }

        public string nome
        {
            get; set;
        }

        public string emailusuario
        {
            get; set;
        }
        public string nomeusuario { get; set; }
        public string empresausuario { get; set; }

        public int segmentoempresa
        {
            get;
            set;
        }

        public string cargousuario
        {
            get;
            set;
        }

        public int nivelcargousuario
        {
            get;
            set;
        }
        public string telefoneusuario { get; set; }
        public string celularusuario { get; set; }

        public string nivelcargousuarionome
        {
            get; set;
        }
        public string segmentoempresanome
        {
            get; set;
        }
        public string cependereco { get; set; }

        public string nomelogradouro { get; set; }
        public string numerologradouro { get; set; }
        public string complementologradouro { get; set; }
        public string cidadelogradouro { get; set; }
        public int estadologradouro { get; set; }
        public string estadologradouronome { get; set; }

        /// <summary>
        /// Starts as empty so the colour getters can split it before any value is set.
        /// </summary>
        public string _cartaocor = string.Empty;
        public string cartaocor
        {
            get { return _cartaocor; }
            set
            { _cartaocor = value; }
        }
        public string nomecracha { get; set; }
        public string endereco { get; set; }
        /// <summary>
        /// Takes the second comma-separated value, so "FF0000,00FF00" gives "#00FF00", and a value
        /// without a comma gives an empty string. Values that are not exactly six hex digits are
        /// returned unchanged.
        /// </summary>
        public string colorcardusuarioL
        {
            get
            {
                string[] splited =
                cartaocor.Split(new char[]
                {','});
                if (splited.Length < 2)
                    return string.Empty;
                splited[1] = Regex.Replace(splited[1],@"^([0-9a-fA-F]{6})$","#$1");
                return splited[1];
            }
        }
        /// <summary>
        /// Takes the first value, so "FF0000,00FF00" gives "#FF0000". Without a comma the whole
        /// string is used, and an empty cartaocor gives an empty string.
        /// </summary>
        public string colorcardusuarioR
        {
            get
            {
                string[] splited = cartaocor.Split(new char[] { ',' });
                splited[0] = Regex.Replace(splited[0], @"^([0-9a-fA-F]{6})$", "#$1");
                return splited[0];
            }
        }

        public string img { get; set; } = string.Empty;
        public string caminhoimagem
        {
            get; set;
        }

        public string tipoconvidado
        {
            set; get;
        }

        public int codigopessoa { get; set; }

        public int tipoconvidadocodigo { get; set; }

        public DadosPessoais()
        {

        }

        /// <summary>
        /// Json.NET matches these parameters to JSON properties by name, ignoring case, so
        /// apelidopessoa is read only here and stored as nomecracha. With nomelogradouro "Rua A"
        /// and numerologradouro "12", endereco becomes "Rua A, 12"; if both are missing it is ", ".
        /// </summary>
        [JsonConstructor]
        public DadosPessoais(string nomelogradouro, string numerologradouro, string apelidopessoa)
        {
            this.nomelogradouro = nomelogradouro;
            this.numerologradouro = numerologradouro;
            endereco = nomelogradouro + ", " + numerologradouro;
            nomecracha = apelidopessoa;

        }
    }

}
