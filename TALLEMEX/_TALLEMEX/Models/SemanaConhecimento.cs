/*
 * The knowledge-week entry shown beside the events.
 */
using System;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class SemanaConhecimento : ModelBackup
    {
        public string assunto { get; set; }
        public DateTime data_inicio { get; set; }
        public DateTime data_fim { get; set; }
        public string logo_mobile { get; set; }
    }
}
