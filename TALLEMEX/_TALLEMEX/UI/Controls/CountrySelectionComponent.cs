/*
 * The flag area of the settings page footer; it shows nothing of its own.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class CountrySelectionComponent : ContentView
    {
    }
}
