/*
 * The guests report of an event for the mailing export: the guests and the contact data each
 * one agreed to share.
 */
using System.Collections.Generic;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// Holds two separate lists linked only by codigousuario, and nothing in this class joins or
    /// checks them.
    /// </summary>
    public class ReportModelGustsResult : ModelBackup
    {
        public List<ReportGuest> Guests { get; set; }
        public List<ReportAccept> Accepts { get; set; }
    }

    /// <summary>
    /// One guest's personal and company details, all strings except the integer codigousuario.
    /// </summary>
    public class ReportGuest
    {
        public int codigousuario { get; set; }
        public string nomeusuario { get; set; }
        public string cargoevento { get; set; }
        public string emailusuario { get; set; }
        public string cnpj { get; set; }
        public string razaosocial { get; set; }
        public string nomefantasia { get; set; }
        public string segmentonome { get; set; }
        public string administracaoempresanome { get; set; }
        public string cidade { get; set; }
        public string estado { get; set; }
        public string pais { get; set; }
        public string celularusuario { get; set; }
        public string telefoneusuario { get; set; }
    }

    /// <summary>
    /// One shared item for a user. Nothing here keeps codigousuario unique, so a user can have
    /// several entries, one per descricaoregistro.
    /// </summary>
    public class ReportAccept
    {
        public int codigousuario { get; set; }
        public string descricaoregistro { get; set; }
    }
}
