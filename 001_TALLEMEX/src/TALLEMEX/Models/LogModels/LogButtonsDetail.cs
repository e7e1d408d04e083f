/*
 * Loads the latest saved DetailButtons record from the inherited serviceBackup as soon as an
 * instance is built, and exposes it through the buttonsLog field.
 */
using TALLEMEX.UI.Menu;
using TALLEMEX.ViewModels;


namespace TALLEMEX.Models.LogModels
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
