/*
 * A button whose caption is set through Texto and shown translated to the selected language.
 */
using _TALLEMEX.Helpers;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class Button : Xamarin.Forms.Button
    {
        public static readonly BindableProperty TextoProperty =
            BindableProperty.Create("Texto", typeof(string), typeof(Button), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((Button)bindable).Text = new TranslateExtension().TranslateText((string)newValue));

        public string Texto
        {
            get { return (string)GetValue(TextoProperty); }
            set { SetValue(TextoProperty, value); }
        }
    }
}
