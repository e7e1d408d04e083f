/*
 * A button with its icon on the left. Image takes the icon's file name, as the XAML gives it.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class ButtonLeftAlign : Xamarin.Forms.Button
    {
        public FileImageSource Image
        {
            get { return ImageSource as FileImageSource; }
            set { ImageSource = value; }
        }
    }
}
