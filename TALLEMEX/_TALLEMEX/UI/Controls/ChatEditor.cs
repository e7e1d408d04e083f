/*
 * Chat message input: an Editor that adds nothing beyond the base constructor.
 */
namespace _TALLEMEX.UI.Controls
{
    public class ChatEditor : Xamarin.Forms.Editor
    {
        public ChatEditor() : base()
        {
        }
    }
}
