/*
 * Turns a hex colour string such as "#1E90FF" into a Forms colour; anything else gives
 * Color.Default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Util
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string hex ? Color.FromHex(hex) : Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
