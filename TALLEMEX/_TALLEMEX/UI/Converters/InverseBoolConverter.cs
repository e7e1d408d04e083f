/*
 * true gives false and false gives true (the BoolInverse resource of App.xaml).
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
