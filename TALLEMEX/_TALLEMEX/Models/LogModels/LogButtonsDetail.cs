/*
 * Loads the latest saved DetailButtons record from the inherited serviceBackup as soon as an
 * instance is built, and exposes it through the buttonsLog field.
 */
using _TALLEMEX.UI.Menu;
using _TALLEMEX.ViewModels;


namespace _TALLEMEX.Models.LogModels
{
    public class LogButtonsDetail: BaseViewModel
    {
        public DetailButtons buttonsLog;
        public LogButtonsDetail()
        {
            GetHistoryButtons(); 
        }

        public void GetHistoryButtons()
        {

            buttonsLog = serviceBackup.ReadLastBackup<DetailButtons>();
        }



    }

}
