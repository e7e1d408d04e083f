/*
 * A label whose text is set through Texto and shown translated to the selected language.
 */
using _TALLEMEX.Helpers;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class LabelTraductor : Label
    {
        public static readonly BindableProperty TextoProperty =
            BindableProperty.Create("Texto", typeof(string), typeof(LabelTraductor), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((LabelTraductor)bindable).Text = new TranslateExtension().TranslateText((string)newValue));

        public string Texto
        {
            get { return (string)GetValue(TextoProperty); }
            set { SetValue(TextoProperty, value); }
        }
    }
}
