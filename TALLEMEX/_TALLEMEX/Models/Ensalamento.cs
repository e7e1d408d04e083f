/*
 * One session of the seating list: time, place and the guests seen in it.
 */
using System;
using System.Collections.Generic;
using _TALLEMEX.Service;

namespace _TALLEMEX.Models
{
    public class Ensalamento : ModelBackup
    {
        public DateTime datainicio { get; set; }
        public DateTime datatermino { get; set; }
        public string local { get; set; }
        public bool atividadeatual { get; set; }
        public List<Participantes> participantes { get; set; }
    }
}
