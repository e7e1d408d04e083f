/*
 * A label that shows HTML text. JustifyTextIos asks the iOS renderer to justify it.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class HtmlLabel : Label
    {
        public static readonly BindableProperty JustifyTextIosProperty =
            BindableProperty.Create("JustifyTextIos", typeof(bool), typeof(HtmlLabel), false);

        public bool JustifyTextIos
        {
            get { return (bool)GetValue(JustifyTextIosProperty); }
            set { SetValue(JustifyTextIosProperty, value); }
        }

        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
