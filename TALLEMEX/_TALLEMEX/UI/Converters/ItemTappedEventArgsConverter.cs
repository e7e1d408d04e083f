/*
 * Hands a list's tapped item, instead of the event arguments, to EventToCommandBehavior's command.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Converters
{
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
