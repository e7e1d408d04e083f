/*
 * A list the platform renderer (ScrollListViewRenderer) scrolls inside other scrolling views.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class ScrollListView : ListView
    {
        public ScrollListView(ListViewCachingStrategy strategy) : base(strategy)
        {
        }

        public ScrollListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }
    }
}
