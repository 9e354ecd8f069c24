/*
 * Validates US zip codes and, when allowCanada is set, Canadian postal codes, treating null and
 * empty strings as valid. The error message names the field given to the constructor, not the
 * member being validated.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace Talsafen.Validation
{
    public class ZipCodeValidator : ValidationAttribute
    {
        private string _fieldName;
        private bool _allowCanada;

        public ZipCodeValidator(string fieldName, bool allowCanada = false)
        {
            _fieldName = fieldName;
            _allowCanada = allowCanada;
        }

        public override string FormatErrorMessage(string name)
        {
            return _allowCanada
                ? _fieldName + " should be a valid 5 or 9 digit US zip code or 6 character Canadian postal code."
                : _fieldName + " should be a valid 5 or 9 digit zip code.";
        }

        public override bool IsValid(object value)
        {
            if (value == null)
                return true;
            if (!(value is string))
                return false;
            var text = (string)value;
            if (string.IsNullOrEmpty(text))
                return true;
            // The US form is five digits plus an optional four more after an optional hyphen or
            // space, so "12345" and "12345-6789" pass. The Canadian form alternates letter and
            // digit, as in "A1B 2C3".
            var regex = _allowCanada
                ? new Regex(@"^((?:(\d{5}(?:[- ]?\d{4})?))|(?:([ABCEGHJ-NPRSTVXY]\d[ABCEGHJ-NPRSTV-Z][ -]?\d[ABCEGHJ-NPRSTV-Z]\d)))$")
                : new Regex(@"^\d{5}(?:[- ]?\d{4})?$");
            return regex.IsMatch(text);
        }
    }
}
