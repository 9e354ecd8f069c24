/*
 * String parsing helpers with lenient fallbacks: integers fall back to a default, booleans accept
 * numbers or text, colors must be hex, and a helper capitalizes the first character.
 */
using System;
using Xamarin.Forms;

namespace Talsafen.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null or non-numeric text, or a value outside the long range, returns defaultValue.
        /// </summary>
        public static long ToInt64(this string str, long defaultValue = 0)
        {
            long val;
            var success = long.TryParse(str, out val);
            return success ? val : defaultValue;
        }

        /// <summary>
        /// Tries integer, then float, then the word "false"; any other text, including empty, is
        /// true. For example, "0" is false, "0.0" is false, "3" is true and "no" is true. Null
        /// input throws at Trim.
        /// </summary>
        public static bool ToBoolean(this string str)
        {
            str = str.Trim();
            int intVal;
            var success = Int32.TryParse(str, out intVal);
            if (success)
            {
                return Convert.ToBoolean(intVal);
            }

            float floatVal;
            success = Single.TryParse(str, out floatVal);
            if (success)
            {
                return Convert.ToBoolean(floatVal);
            }

            if (str.ToLower().Trim() == "false")
                return false;

            return true;
        }

        public static Color ToColor(this string str)
        {
            var trimmed = str.Trim();
            // Only text starting with # reaches Color.FromHex, and other text throws
            // ArgumentException; empty or blank text fails at the index instead.
            if (trimmed[0] == '#')
            {
                return Color.FromHex(trimmed);
            }

            throw new ArgumentException("Unable to parse color from string");
        }

        /// <summary>
        /// Blank input is returned as is. Only the first character changes, using the current
        /// culture's casing.
        /// </summary>
        public static string FirstLetterToUpper(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return str;

            char[] arr = str.ToCharArray();

            arr[0] = Char.ToUpper(arr[0]);
            return new String(arr);
        }
    }
}
