/*
 * A picker with a small image drawn in its box by the platform renderer (CustomPickerRenderer);
 * Image is the name of the app's drawable.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class CustomPickerIcon : Picker
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(CustomPickerIcon), string.Empty);

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
