/*
 * The user's loyalty points and category.
 */
using System;
using System.Collections.Generic;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    /// <summary>
    /// A plain ModelBackup-derived record, where categoria is an integer code and premiacoesUsuario
    /// holds untyped objects.
    /// </summary>
    public class Fraterno : ModelBackup
    {
        public int pontos { get; set; }
        public int categoria { get; set; }
        public DateTimeOffset lastupgradeDate { get; set; }
        public List<object> premiacoesUsuario { get; set; }
    }
}
