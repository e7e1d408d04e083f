/*
 * A rounded frame with a centred white caption that runs Command and raises Clicked when tapped.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    /// <summary>
    /// Builds its look in the constructor: a white Label bound to this control's Text and a
    /// TapGestureRecognizer bound to its Command. The same tap also raises Clicked.
    /// </summary>
    public class ButtonMedium : CustomFrame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(ButtonMedium), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(ButtonMedium), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public event EventHandler Clicked;

        public ButtonMedium()
        {
            // XAML attributes are applied after the constructor runs, so they can override these
            // defaults.
            CornerRadius = 10;
            HasShadow = false;
            Padding = new Thickness(15, 10);

            var label = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // With source set to this, the label follows this control's Text even when the frame's
            // BindingContext changes.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Content = label;

            var tap = new TapGestureRecognizer();
            // The recognizer runs Command itself, and no CommandParameter is bound, so the command
            // gets null.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            // Clicked is raised with the control as sender and empty args on each tap the
            // recognizer reports.
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }
    }
}
