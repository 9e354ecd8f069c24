/*
 * Validates a string as either a card number of an allowed length or a ten-digit phone number.
 * Null and empty input count as valid. The allowed lengths come from the constructor or from the
 * comma-separated Settings.CardLengths, and they replace {num} in the localized error message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using Talsafen.Resx;

namespace Talsafen.Validation
{
    public class CardOrPhoneValidator : ValidationAttribute
    {
        private readonly int[] _lengths;

        /// <summary>
        /// Joins the lengths and turns the last separator into "or", so [12, 16, 19] gives "12, 16
        /// or 19". A single length has no comma and is returned as is.
        /// </summary>
        private string LengthsString
        {
            get
            {
                var str = string.Join(", ", _lengths.Select(x => x.ToString()).ToArray());
                var index = str.LastIndexOf(',');
                if (index != -1)
                    str = str.Remove(index, 2).Insert(index, " or ");
                return str;
            }
        }

        public CardOrPhoneValidator(int[] lengths = null)
        {
            // int.Parse throws if any comma-separated entry of Settings.CardLengths is not a whole
            // number.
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

            return IsCardValid(number) || IsPhoneValid(number);
        }


        private bool IsCardValid(string value)
        {
            var regex = new Regex("^[0-9 \\-]+$");
            if (!regex.IsMatch(value))
                return false;
            var strippedValue = Regex.Replace(value, "[\\- ]", "");
            return _lengths.Contains(strippedValue.Length);

        }

        /// <summary>
        /// Only digits, the separators and the letters of "ext" are allowed. After everything but
        /// digits, + and x is stripped, exactly ten characters must remain. For example "(555)
        /// 123-4567" becomes "5551234567" and passes, while a + or an extension counts toward the
        /// ten.
        /// </summary>
        private bool IsPhoneValid(string value)
        {
            var regexValid = new Regex("^[0-9+\\-().ext ]+$");
            if (!regexValid.Match(value).Success)
                return false;

            var regex = new Regex("[^0-9+x]");

            var number = regex.Replace(value, "");

            if (number.Length != 10)
                return false;

            var regexMatch = new Regex(@"^\+{0,1}\d+(x\d+){0,1}$");
            return regexMatch.Match(number).Success;
        }




    }
}
