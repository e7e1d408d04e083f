/*
 * Builds the list row for a RespostaDescritiva answer: a borderless editor in a rounded white
 * frame, two-way bound to the row item's Resposta. Its Completed event runs DescritivaCommand with
 * the row item, and Focused runs DescritivaOfflineCommand. Both commands are reached through
 * SatisfacaoPageView's BindingContext, because each row's own context is its answer item.
 */
using _TALLEMEX.UI.Behaviors;
using _TALLEMEX.UI.Controls;
using _TALLEMEX.UI.Effects;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _TALLEMEX.View
{
    public partial class SatisfacaoPage : BasePage
    {
        private DataTemplate CreateRespostaDescritivaTemplate()
        {
            // The factory runs once per created cell, so each row gets its own editor and
            // behaviours.
            return new DataTemplate(() =>
            {
                var editor = new Editor
                {
                    HeightRequest = 100d
                };
                editor.SetBinding(Editor.TextProperty, new Binding("Resposta", BindingMode.TwoWay));
                editor.Effects.Add(new BorderlessEntryEffect());

                var completedBehavior = new EventToCommandBehavior();
                completedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Completed");
                completedBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                    new Binding("BindingContext.DescritivaCommand", source: SatisfacaoPageView));
                // Binding "." passes the row item itself, the answer being edited. The Focused
                // behaviour below sets no parameter.
                completedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                editor.Behaviors.Add(completedBehavior);

                var focusedBehavior = new EventToCommandBehavior();
                focusedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Focused");
                focusedBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                    new Binding("BindingContext.DescritivaOfflineCommand", source: SatisfacaoPageView));
                editor.Behaviors.Add(focusedBehavior);

                var frame = new CustomFrame
                {
                    CornerRadius = 5f,
                    HasShadow = false,
                    Margin = new Thickness(15d, 0d),
                    Padding = new Thickness(0d),
                    BackgroundColor = Color.White,
                    IsClippedToBounds = true,
                    OutlineColor = GetResourceColor("GrayCollorDefault"),
                    Content = editor
                };

                return new ViewCell
                {
                    View = frame
                };
            });
        }

        /// <summary>
        /// Looks in the page's resources first, then in the app's. A key found in neither ends in
        /// an exception from the app dictionary's indexer. This runs each time a row is created.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
