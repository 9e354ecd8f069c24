/*
 * Yields true for a non-empty string or any other non-null object, and false for null or an empty
 * string. ConvertBack returns the value unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Talsafen.Converters
{
    public class NotIsNullOrEmpty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //string does not work with != null
            if (value is string)
                return !string.IsNullOrEmpty((string)value);
            // Non-string values, such as numbers or zero, count as present whenever they are not
            // null.
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
