/*
 * The guest's lodging and transport, arrival and departure.
 */
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class Hospedagens : ModelBackup
    {
        public Datahospedagem DataHospedagem { get; set; }
        public Datatransporte DataTransporteChegada { get; set; }
        public Datatransporte DataTransporteSaida { get; set; }
    }
}
