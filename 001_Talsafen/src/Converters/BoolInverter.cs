/*
 * Negates a bound bool in both directions, so ConvertBack undoes Convert. Any non-bool input, null
 * included, throws ArgumentException instead of passing through.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Talsafen.Converters
{
    public class BoolInverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                // The value is boxed again as the negated bool, so the binding target receives a
                // bool.
                return !(bool)value;
            }
            throw new ArgumentException("Value is not a boolean");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !(bool)value;
            }
            throw new ArgumentException("Value is not a boolean");

        }
    }
}
