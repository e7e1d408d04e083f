/*
 * An empty ViewCell type for chat rows that adds no members or behaviour.
 */
using Xamarin.Forms;
namespace _TALLEMEX.UI.Controls
{
    public class ChatViewCell : ViewCell
    {
    }
}
