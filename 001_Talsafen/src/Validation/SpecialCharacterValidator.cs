/*
 * Accepts only ASCII letters, digits, spaces, commas, periods, hyphens and straight or curly
 * apostrophes. Null and empty strings pass, and non-strings fail.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Talsafen.Resx;

namespace Talsafen.Validation
{
    public class SpecialCharacterValidator : ValidationAttribute
    {
        public override string FormatErrorMessage(string name)
        {
            return Strings.SpecialCharacterValidationError;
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
            // The class is negated, so a single character outside it, such as "@" or an accented
            // letter, makes the match succeed and the value fail.
            var regex = new Regex("[^a-zA-Z0-9 ,.\\-'‘’]");
            if (regex.Match(text).Success)
                return false;
            return true;
        }
    }
}
