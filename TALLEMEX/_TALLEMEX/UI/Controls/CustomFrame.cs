/*
 * The app's frame: a plain Frame that the rounded buttons and tiles derive from.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class CustomFrame : Frame
    {
    }
}
