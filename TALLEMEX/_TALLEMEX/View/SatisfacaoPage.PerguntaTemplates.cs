/*
 * Builds list-cell templates for question titles: two entry points differ only in the style key
 * they pass to a shared builder, which creates a two-line label bound to each item's
 * TituloPergunta and looks its style up in the page's resources before the application's.
 */
using Xamarin.Forms;

namespace _TALLEMEX.View
{
    public partial class SatisfacaoPage : BasePage
    {
        private DataTemplate CreatePerguntaTemplate()
        {
            return CreateTituloPerguntaTemplate("TitlePageLabelStyle");
        }

        private DataTemplate CreatePerguntaSemiBoldTemplate()
        {
            return CreateTituloPerguntaTemplate("TitleTextSemiBoldStyle");
        }

        private DataTemplate CreateTituloPerguntaTemplate(string styleKey)
        {
            // The factory runs once per created cell, so each cell gets its own label and stack.
            return new DataTemplate(() =>
            {
                // iOS gets only 15 units of horizontal margin, while other platforms add 25 above
                // and 5 below.
                var lbl_TituloPergunta = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = FindStyle(styleKey),
                    Margin = Device.RuntimePlatform == Device.iOS
                        ? new Thickness(15, 0)
                        : new Thickness(15, 25, 15, 5)
                };
                lbl_TituloPergunta.SetBinding(Label.TextProperty, "TituloPergunta");

                var stack = new StackLayout();
                stack.Children.Add(lbl_TituloPergunta);

                return new ViewCell { View = stack };
            });
        }

        private Style FindStyle(string key)
        {
            // A page-level entry shadows an application-level one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;

            // The cast throws InvalidCastException when the resource under this key is not a
            // Style.
            return (Style)Application.Current.Resources[key];
        }
    }
}
