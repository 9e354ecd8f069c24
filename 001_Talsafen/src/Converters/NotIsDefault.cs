/*
 * Turns a bound value into a flag: true for a non-empty string, for a double above double.Epsilon,
 * or for any other non-null value. ConvertBack returns its input unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Talsafen.Converters
{
    public class NotIsDefault : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str)
            {
                return !string.IsNullOrEmpty(str);
            }
            else if (value is double doubleVal)
            {
                // Zero and negative numbers give false; for example, 0.5 gives true and -3.0 gives
                // false.
                return doubleVal > double.Epsilon;
            }
            else
            {
                return (value != null);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
