// Stand-in for Rg.Plugins.Popup's PopupPage: a content page shown above the app by PopupNavigation.
// Nothing is drawn or animated; the animation hooks run in order when the page is pushed or popped.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }

        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        /// <summary>True closes the popup after a tap on the background.</summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();

        internal void SendDisappearingAnimationBegin() => OnDisappearingAnimationBegin();

        /// <summary>The device's tap on the area around the popup.</summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                PopupNavigation.Remove(this);
        }
    }
}
