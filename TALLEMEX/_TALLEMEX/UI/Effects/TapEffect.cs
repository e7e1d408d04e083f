/*
 * Attached TapCommand: setting it on a view adds a tap recognizer that runs the command with the
 * view's BindingContext.
 */
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Effects
{
    public static class TapEffect
    {
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.CreateAttached("TapCommand", typeof(ICommand), typeof(TapEffect), null, propertyChanged: OnTapCommandChanged);

        public static ICommand GetTapCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(TapCommandProperty);
        }

        public static void SetTapCommand(BindableObject view, ICommand value)
        {
            view.SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// Only Views carry gesture recognizers, so other bindables are ignored. Tagging the
        /// recognizer with ClassId lets a later change reuse it instead of adding a second one that
        /// would run the command twice per tap. The parameter is bound to the view's
        /// BindingContext, so it follows context changes. A null command leaves the recognizer in
        /// place, and taps then do nothing.
        /// </summary>
        static void OnTapCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Xamarin.Forms.View view))
                return;
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.ClassId == nameof(TapEffect));
            if (tap == null)
            {
                tap = new TapGestureRecognizer { ClassId = nameof(TapEffect) };
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: view));
                view.GestureRecognizers.Add(tap);
            }
            tap.Command = (ICommand)newValue;
        }
    }
}
