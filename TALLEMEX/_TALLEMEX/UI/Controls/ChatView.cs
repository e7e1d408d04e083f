/*
 * An empty ContentView type for chat content that adds no members.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class ChatView : ContentView
    {
    }
}
