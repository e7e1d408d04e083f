/*
 * A guest of the event, as the guests lists send it or as built from a saved contact. The card
 * flags notify, since the detail page shows them while the exchange goes on.
 */
using System;
using _TALLEMEX.Service;
using Xamarin.Forms;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// Combines the guest's data with three card-state flags whose setters call OnPropertyChanged,
    /// and read-only display values: IsCheckin as an opacity and two card colours taken from
    /// Cartaocor. The parameterless constructor leaves every field at its default, while the
    /// Contato constructor copies the contact and marks the cards as exchanged.
    /// </summary>
    public class Participantes : ModelBackup
    {
        public int CodigoUsuario { get; set; }
        public int CodigoConvidado { get; set; }
        public int tipoconvidadocodigo { get; set; }
        public string NomePessoa { get; set; }
        public string ApelidoPessoa { get; set; }
        public string NomeFantasia { get; set; }
        public string CargoPessoa { get; set; }
        public string Emailusuario { get; set; }
        public string TelefoneUsuario { get; set; }
        public string Img { get; set; }
        public string ImgTipoConvidado { get; set; }
        public string TipoConvidado { get; set; }
        public string Cartaocor { get; set; }
        public string Participante { get; set; }
        public Color ColorTpConvidado { get; set; }
        public bool CheckIn { get; set; }
        public DateTime Databatida { get; set; }
        public bool BoolTelnoViaNow { get; set; }
        public string TelnoViaNow { get; set; }
        public string ImgBarCodeAtividade { get; set; }

        bool cartaoEnviado;
        public bool CartaoEnviado
        {
            get { return cartaoEnviado; }
            set { cartaoEnviado = value; OnPropertyChanged(); }
        }

        bool cartaoTrocado;
        public bool CartaoTrocado
        {
            get { return cartaoTrocado; }
            set { cartaoTrocado = value; OnPropertyChanged(); }
        }

        bool bloqueado;
        public bool Bloqueado
        {
            get { return bloqueado; }
            set { bloqueado = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Gives 1.0 when CheckIn is set and 0.5 otherwise, and it raises no change notice when
        /// CheckIn changes.
        /// </summary>
        public double IsCheckin
        {
            get { return CheckIn ? 1.0 : 0.5; }
        }

        /// <summary>
        /// L reads the first comma-separated part of Cartaocor and R reads the second.
        /// </summary>
        public Color ColorCustomizedCardL
        {
            get { return CardColor(1); }
        }

        public Color ColorCustomizedCardR
        {
            get { return CardColor(0); }
        }

        /// <summary>
        /// Example: "#FF0000, #00FF00" splits into two parts, and index 1 trims to "#00FF00". A
        /// null value or one without a comma gives Color.Default to both sides, and any third part
        /// is ignored.
        /// </summary>
        Color CardColor(int index)
        {
            var splited = (Cartaocor ?? string.Empty).Split(',');
            if (splited.Length < 2)
                return Color.Default;
            return Color.FromHex(splited[index].Trim());
        }

        public Participantes()
        {
        }

        /// <summary>
        /// contato must not be null, since its first read would throw. CheckIn, colours and the
        /// fields not listed keep their defaults, and every guest built this way has CartaoTrocado
        /// set to true.
        /// </summary>
        public Participantes(Contato contato)
        {
            CodigoUsuario = contato.CodigoUsuario;
            CodigoConvidado = contato.CodigoConvidado;
            NomePessoa = contato.NomePessoa;
            ApelidoPessoa = contato.ApelidoPessoa;
            NomeFantasia = contato.NomeFantasia;
            CargoPessoa = contato.CargoPessoa;
            Emailusuario = contato.EmailUsuario;
            TelefoneUsuario = contato.TelefoneUsuario;
            Img = contato.Img;
            ImgTipoConvidado = contato.ImgTipoConvidado;
            TipoConvidado = contato.TipoConvidado;
            Cartaocor = contato.CartaoCor;
            Bloqueado = contato.Bloqueado;
            CartaoTrocado = true;
        }
    }
}
