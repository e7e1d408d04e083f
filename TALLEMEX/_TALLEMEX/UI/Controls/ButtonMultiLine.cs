/*
 * A button whose caption may take several lines.
 */
namespace _TALLEMEX.UI.Controls
{
    public class ButtonMultiLine : Xamarin.Forms.Button
    {
    }
}
