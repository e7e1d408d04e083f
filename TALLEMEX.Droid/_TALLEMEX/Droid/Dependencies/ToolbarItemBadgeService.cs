/*
 * Draws the count badge on a toolbar icon of the Android toolbar: the notification bell
 * ("Notificação") is the second menu item when there are two, the chat icon ("Mensagem") the first.
 */
using System.Linq;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using _TALLEMEX.Droid.Dependencies;
using _TALLEMEX.Abstractions;
using _TALLEMEX.Service;

[assembly: Dependency(typeof(ToolbarItemBadgeService))]

namespace _TALLEMEX.Droid.Dependencies
{
    public class ToolbarItemBadgeService : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var toolbar = activity?.FindViewById(Resource.Id.toolbar) as Android.Support.V7.Widget.Toolbar;
            if (toolbar?.Menu == null || string.IsNullOrEmpty(value)) return;

            var count = toolbar.Menu.Size();
            var pos = item.AutomationId == "Notificação" && count > 1 ? 1 : 0;
            if (count > pos)
                BadgeDrawable.SetBadgeText(activity, toolbar.Menu.GetItem(pos), value, backgroundColor.ToAndroid(), textColor.ToAndroid());
        }
    }
}
