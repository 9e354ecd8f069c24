/*
 * Shows card digits as groups of four joined by dashes. ConvertBack strips the dashed text through
 * DigitsOnly, and null or non-string input gives an empty string in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Talsafen.Converters
{
    public class CardEntryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str == null)
                return  "";

            string strNums = ConverterUtils.DigitsOnly(str,0);
            int nDigits = strNums.Length;
            // The loop runs once for each full group of four digits.
            for (int cut = nDigits/4,i=1; i<=cut; i++ )
            {
                // A dash goes after group i only when more digits follow: 8 digits give 1234-5678
                // with no trailing dash, and 9 give 1234-5678-9.
                if (nDigits > i * 4)
                {
                    // Index i*5-1 allows for the i-1 dashes already inserted before this group.
                    strNums = strNums.Insert(i * 5 - 1, "-");
                }
            }
            return strNums;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str == null)
                return "";
            return ConverterUtils.DigitsOnly(str, 0);
        }
    }
}
