/*
 * Runs Command when the attached view raises the event named EventName. The command gets
 * CommandParameter when it is set, else the event arguments passed through EventArgsConverter,
 * else the event arguments themselves.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using _TALLEMEX.UI.Behaviors.Base;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Behaviors
{
    /// <summary>
    /// Binds one view event to a command by reflection. On attach it finds the event by name, wraps
    /// OnEvent in a delegate of that event's handler type and subscribes it, and on detach it
    /// unsubscribes. The four members are bindable properties, so XAML can bind them.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<Xamarin.Forms.View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create("EventName", typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create("EventArgsConverter", typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IValueConverter EventArgsConverter
        {
            get { return (IValueConverter)GetValue(EventArgsConverterProperty); }
            set { SetValue(EventArgsConverterProperty, value); }
        }

        EventInfo eventInfo;
        Delegate handler;

        protected override void OnAttachedTo(Xamarin.Forms.View view)
        {
            base.OnAttachedTo(view);
            // Without EventName the behavior attaches but does nothing. Setting EventName later
            // does not subscribe, because the lookup runs only here.
            if (string.IsNullOrEmpty(EventName))
                return;
            // An unknown event name throws at attach time instead of being ignored.
            eventInfo = view.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}' on {view.GetType().Name}");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // Binding works because OnEvent takes (object, object), which a handler type with
            // reference-type parameters accepts through parameter contravariance.
            handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(view, handler);
        }

        protected override void OnDetachingFrom(Xamarin.Forms.View view)
        {
            // Unsubscribes only when a handler was made, so a behavior that skipped attach
            // detaches without error.
            if (handler != null)
                eventInfo.RemoveEventHandler(view, handler);
            handler = null;
            base.OnDetachingFrom(view);
        }

        void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
                return;

            // CommandParameter wins when not null. Otherwise the converter gets the raw args with
            // a null parameter and culture, and without a converter the raw args go through
            // unchanged.
            object parameter = CommandParameter
                ?? (EventArgsConverter != null ? EventArgsConverter.Convert(eventArgs, typeof(object), null, null) : eventArgs);

            // CanExecute is checked on each event, so a disabled command quietly ignores it.
            if (Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
