/*
 * The swipeable body of a notification row; it holds the row's content.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class PanGestureNotify : ContentView
    {
    }
}
