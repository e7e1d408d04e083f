/*
 * Row models that place up to three items side by side: StandsViewList holds three StandsModel
 * entries and PatrofcinadorViewList holds three Cota entries, filled in order by each constructor.
 */
namespace _TALLEMEX.Models.ListViews
{
    public class StandsViewList
    {
        public StandsModel Patrocinador1 { get; set; }
        public StandsModel Patrocinador2 { get; set; }
        public StandsModel Patrocinador3 { get; set; }

        /// <summary>
        /// Arguments are stored as given, with no null checks.
        /// </summary>
        public StandsViewList(StandsModel patrocinador1, StandsModel patrocinador2, StandsModel patrocinador3)
        {
            Patrocinador1 = patrocinador1;
            Patrocinador2 = patrocinador2;
            Patrocinador3 = patrocinador3;
        }

    }

    public class PatrofcinadorViewList
    {
        public Cota Patrocinador1 { get; set; }
        public Cota Patrocinador2 { get; set; }
        public Cota Patrocinador3 { get; set; }

        /// <summary>
        /// Stored in the given order, also without null checks.
        /// </summary>
        public PatrofcinadorViewList(Cota patrocinador1, Cota patrocinador2, Cota patrocinador3)
        {
            Patrocinador1 = patrocinador1;
            Patrocinador2 = patrocinador2;
            Patrocinador3 = patrocinador3;
        }

    }
}
