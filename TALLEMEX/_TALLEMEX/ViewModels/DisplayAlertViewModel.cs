/*
 * Holds the state and commands behind a popup alert with an accept button and an optional cancel
 * button. The constructor translates every caption and decides from the cancel text whether the
 * two-button form is used. Either command marks the dialog as answered, and OK also marks it as
 * accepted, before closing every popup on the Rg.Plugins.Popup stack. Isresponse and IsOK are
 * therefore the only record of whether the user answered and which button they chose.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace _TALLEMEX.ViewModels
{
    public class DisplayAlertViewModel : BaseViewModel
    {
        #region variaveis globais

        private double sizeButton;

        /// <summary>
        /// True only when a non-empty cancel caption was passed to the constructor.
        /// </summary>
        private bool isDialogAlert;

        /// <summary>
        /// Set to true only by the OK command and left false after cancel, so together with
        /// isresponse it separates accept from cancel.
        /// </summary>
        private bool isOK;

        /// <summary>
        /// Reset to false in the constructor and set to true by either command.
        /// </summary>
        private bool isresponse;

        private string title;

        private string message;

        private string cancel;

        private string accept;
        
        #endregion

        #region commands

        public ICommand ExecuteDisplayOkCommand { get; private set; }

        public ICommand ExecuteDisplayCancelCommand { get; private set; }

        #endregion

        #region propertys

        public double SizeButton
        {
            get { return sizeButton; }
            set { SetProperty(ref sizeButton, value); }
        }

        public bool IsDialogAlert
        {
            get { return isDialogAlert; }
            set { SetProperty(ref isDialogAlert, value); }
        }

        public bool IsOK
        {
            get { return isOK; }
            set { SetProperty(ref isOK, value); }
        }

        public bool Isresponse
        {
            get { return isresponse; }
            set { SetProperty(ref isresponse, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public string Message
        {
            get { return message; }
            set { SetProperty(ref message, value); }
        }

        public string Cancel
        {
            get { return cancel; }
            set { SetProperty(ref cancel, value); }
        }

        public string Accept
        {
            get { return accept; }
            set { SetProperty(ref accept, value); }
        }
        

        #endregion


        public DisplayAlertViewModel(string title, string message, string cancel, string accept)
        {
            // The choice uses the raw cancel argument before translation, so null or "" gives a
            // one-button alert.
            if (!string.IsNullOrEmpty(cancel))
                IsDialogAlert = true;
            else
                IsDialogAlert = false;

            Isresponse = false;
            Title = TranslateString.TranslateText(title);
            Message = TranslateString.TranslateText(message);
            // Cancel is translated even when it is empty.
            Cancel = TranslateString.TranslateText(cancel);
            Accept = TranslateString.TranslateText(accept);
            ExecuteDisplayOkCommand = new Command(async () => await ExecuteDisplayOk());
            ExecuteDisplayCancelCommand = new Command(async () => await ExecuteDisplayCancel());
        }

        public async Task ExecuteDisplayCancel()
        {
            // The flag is set before popping, so it stays recorded even if closing the popup
            // fails.
            Isresponse = true;

            try
            {
                if (PopupNavigation.Instance != null)
                {
                    // PopAllAsync closes every open popup, not only this one, with animation; the
                    // count check skips the call when the stack is empty.
                    if (PopupNavigation.Instance?.PopupStack != null && PopupNavigation.Instance.PopupStack.Count() > 0)
                        await PopupNavigation.Instance?.PopAllAsync(true);
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to the console and the response flags stay set.
                Console.WriteLine("ËRRO POPPOPUP CANCEL =>"+ex.Message);
            }
        }

        public async Task ExecuteDisplayOk()
        {
            // IsOK is set before Isresponse, so once the answer is marked, acceptance is already
            // recorded.
            IsOK = true;
            Isresponse = true;

            try
            {
                if (PopupNavigation.Instance != null)
                {
                    if (PopupNavigation.Instance?.PopupStack != null && PopupNavigation.Instance.PopupStack.Count() > 0)
                        await PopupNavigation.Instance?.PopAllAsync(true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ËRRO POPPOPUP OK =>" + ex.Message);
            }
        }
    }
}
