/*
 * Binding converter that shows a string's digits in dashed groups of three, three and the rest,
 * and strips them back to digits on the way to the source.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;

using Xamarin.Forms;

namespace Talsafen.Converters
{
    // ############################################################
    public class PhoneNumberConverter : IValueConverter
    {
        /// <summary>
        /// Matches any single non-digit, so Replace removes them all.
        /// </summary>
        Regex _noDigs = new Regex("[^0-9]");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string s)
            {
                s = _noDigs.Replace(s, "");
                int l = s.Length;
                // l counts the digits before any dash is inserted.
                if (l < 3) return s;
                // For example, "5551234567" becomes "555-123-4567" and "5551" becomes "555-1".
                s = s.Insert(3, "-");
                if (l < 6) return s;
                // Index 7 allows for the first dash. Exactly six digits give "555-123-" with a
                // dash at the end, and digits past ten stay in the last group.
                s = s.Insert(7, "-");
                return s;
            }
            else return "";
        }

        // ................................................
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string s ? ConverterUtils.DigitsOnly(s) : "";
        // ......................................
    } // End of the PhoneNumberConverter class
    // ############################################################
}
