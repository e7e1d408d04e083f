/*
 * A label for long texts; the platform renderer justifies it.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class JustifiedLabel : Label
    {
    }
}
