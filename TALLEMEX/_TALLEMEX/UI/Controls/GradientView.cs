/*
 * A view filled with a left-to-right gradient from StartColor to EndColor (the card colour sample).
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    /// <summary>
    /// Both colours default to Transparent, and the callback runs only when a colour is set to a
    /// new value, so Background stays unset until a page assigns one of them.
    /// </summary>
    public class GradientView : ContentView
    {
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create("StartColor", typeof(Color), typeof(GradientView), Color.Transparent, propertyChanged: OnColorChanged);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.Create("EndColor", typeof(Color), typeof(GradientView), Color.Transparent, propertyChanged: OnColorChanged);

        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }

        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }

        /// <summary>
        /// Rebuilds the whole brush from both current colours whenever either changes, so setting
        /// only StartColor fades to a still-transparent end. The points (0,0) and (1,0) are
        /// relative to the view's bounds, so the gradient spans its full width at any size.
        /// </summary>
        static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (GradientView)bindable;
            view.Background = new LinearGradientBrush(new GradientStopCollection
            {
                new GradientStop(view.StartColor, 0),
                new GradientStop(view.EndColor, 1)
            }, new Point(0, 0), new Point(1, 0));
        }
    }
}
