/*
 * Two-value alignment choice, Left or Right, for placing an image.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public enum ImageAlignment
    {
        Left,
        Right
    }
}
