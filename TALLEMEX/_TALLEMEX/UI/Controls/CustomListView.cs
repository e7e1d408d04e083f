/*
 * A list the platform renderer (CustomListViewRenderer) draws without its default extras.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class CustomListView : ListView
    {
        public CustomListView(ListViewCachingStrategy strategy) : base(strategy)
        {
        }

        public CustomListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }
    }
}
