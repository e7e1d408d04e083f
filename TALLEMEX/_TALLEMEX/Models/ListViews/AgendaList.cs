/*
 * Wraps one Agenda with a list id and a display title.
 */
namespace _TALLEMEX.Models.ListViews
{
    public class AgendaList
    {
        public int idListAgenda { get; set; }
        public string TitleAgenda { get; set; }
        public Agenda agenda { get; set; }
    }
}
