/*
 * Shows a count badge on a page's toolbar item; each platform implements it.
 */
using Xamarin.Forms;

namespace _TALLEMEX.Abstractions
{
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
    }
}
