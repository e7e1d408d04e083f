/*
 * Chat message list. The parameterless constructor reuses cells with RecycleElement, and the other
 * constructor accepts any caching strategy.
 */
using _TALLEMEX.Helpers;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class ChatListView : ListView
    {
        public ChatListView(ListViewCachingStrategy strategy)
                       : base(strategy)
        {
        }

        public ChatListView()
                : this(ListViewCachingStrategy.RecycleElement)
        {
        }
    }
}
