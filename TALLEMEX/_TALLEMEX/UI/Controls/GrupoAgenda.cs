/*
 * The legend of one agenda group: a dot in the group's colour (Cor, a hex string), the weekday
 * (Dia) and the group's name (Nome).
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class GrupoAgenda : ContentView
    {
        public static readonly BindableProperty NomeProperty =
            BindableProperty.Create("Nome", typeof(string), typeof(GrupoAgenda), null);

        /// <summary>
        /// Only Cor has a callback, because the dot is a BoxView with no binding of its own. Each
        /// change converts the hex text with Color.FromHex, so "#FF0000" makes the dot red. A null
        /// value resets the dot to Color.Default.
        /// </summary>
        public static readonly BindableProperty CorProperty =
            BindableProperty.Create("Cor", typeof(string), typeof(GrupoAgenda), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((GrupoAgenda)bindable).dot.Color = newValue is string hex ? Color.FromHex(hex) : Color.Default);

        public static readonly BindableProperty DiaProperty =
            BindableProperty.Create("Dia", typeof(string), typeof(GrupoAgenda), null);

        public string Nome
        {
            get { return (string)GetValue(NomeProperty); }
            set { SetValue(NomeProperty, value); }
        }

        public string Cor
        {
            get { return (string)GetValue(CorProperty); }
            set { SetValue(CorProperty, value); }
        }

        public string Dia
        {
            get { return (string)GetValue(DiaProperty); }
            set { SetValue(DiaProperty, value); }
        }

        /// <summary>
        /// The dot is a field so that the static Cor callback can reach it through the bindable
        /// instance. A CornerRadius of half its 12-unit size makes it a circle.
        /// </summary>
        readonly BoxView dot = new BoxView { WidthRequest = 12, HeightRequest = 12, CornerRadius = 6, VerticalOptions = LayoutOptions.Center };

        public GrupoAgenda()
        {
            var dia = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
            // Binding with source: this ties the labels to this control's own Dia and Nome rather
            // than to the inherited BindingContext. A page sets or binds those two properties, and
            // the labels follow.
            dia.SetBinding(Label.TextProperty, new Binding(nameof(Dia), source: this));
            var nome = new Label { VerticalOptions = LayoutOptions.Center };
            nome.SetBinding(Label.TextProperty, new Binding(nameof(Nome), source: this));
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { dot, dia, nome } };
        }
    }
}
