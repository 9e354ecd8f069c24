/*
 * Validates a card number made of digits, spaces and hyphens whose digit count is one of the
 * allowed lengths. Null and empty strings pass, and non-strings fail. The lengths come from the
 * constructor or from Settings.CardLengths and replace {num} in the error message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using Talsafen.Resx;

namespace Talsafen.Validation
{
    public class KickbackCardValidator : ValidationAttribute
    {
        private readonly int[] _lengths;

        private string LengthsString
        {
            get
            {
                // Turns the last ", " into " or ", so [16, 19] gives "16 or 19".
                var str = string.Join(", ", _lengths.Select(x => x.ToString()).ToArray());
                var index = str.LastIndexOf(',');
                if (index != -1)
                    str = str.Remove(index, 2).Insert(index, " or ");
                return str;
            }
        }

        public KickbackCardValidator(int[] lengths = null)
        {
            _lengths = lengths ?? Settings.CardLengths.Split(',').Select(s => int.Parse(s)).ToArray();
            var newError = Strings.CardEntryNumberLengthsError;
            newError = newError.Replace("{num}", LengthsString);
            ErrorMessage = newError;

        }
        public override bool IsValid(object value)
        {
            if (value == null)
                return true;

            if (!(value is string))
                return false;

            var number = (string)value;
            if (number.Length == 0)
                return true;
            var regex = new Regex("^[0-9 \\-]+$");
            if (!regex.IsMatch(number))
                return false;
            // Separators are removed before counting, so "1234-5678 9012 3456" counts as 16
            // digits.
            var strippedValue = Regex.Replace(number, "[\\- ]", "");
            return _lengths.Contains(strippedValue.Length);
        }
    }
}
