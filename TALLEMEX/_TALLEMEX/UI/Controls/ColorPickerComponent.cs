/*
 * The colour picker of the card page: sliders for hue, saturation and value bound to the page's
 * view model (H 0–360, S and V 0–100), and the chosen colour's hex text.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class ColorPickerComponent : ContentView
    {
        public ColorPickerComponent()
        {
            var layout = new StackLayout();
            foreach (var (path, max) in new[] { ("H", 360d), ("S", 100d), ("V", 100d) })
            {
                var slider = new Slider { Maximum = max, Minimum = 0 };
                slider.SetBinding(Slider.ValueProperty, path, BindingMode.TwoWay);
                layout.Children.Add(slider);
            }
            var hex = new Entry();
            hex.SetBinding(Entry.TextProperty, "Hex", BindingMode.TwoWay);
            layout.Children.Add(hex);
            Content = layout;
        }
    }
}
