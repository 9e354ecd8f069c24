/*
 * Binding converter that keeps only the digits of a string value, using the ConverterParameter
 * string as the maximum length. For example, "12a34" with parameter "3" gives "123". A limit of 0
 * or less keeps every digit.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Talsafen.Extensions;

namespace Talsafen.Converters
{
    // ############################################################
    public class DigitsOnlyConverter: IValueConverter
    {
        // ######################################################
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ConverterUtils.DigitsOnly(value, (int)((string)parameter).ToInt64(0));

        /// <summary>
        /// Converting back always returns an empty string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => "";
        // ######################################################
    } // End of the DigitsOnlyConverter class
    // ############################################################
}
