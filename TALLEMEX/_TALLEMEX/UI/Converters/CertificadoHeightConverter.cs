/*
 * Height of the certificate view from its width: the certificate is a landscape A4 page
 * (297 x 210), so a width of 297 gives a height of 210.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace _TALLEMEX.UI.Converters
{
    public class CertificadoHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double width && width > 0 ? width * 210 / 297 : -1d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
