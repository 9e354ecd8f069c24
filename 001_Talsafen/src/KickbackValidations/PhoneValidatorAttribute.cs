/*
 * Checks a phone value: null and empty pass, non-strings fail, and text must use only the allowed
 * characters and reduce to exactly ten kept characters.
 */
using Talsafen.Resx;
using System.Text.RegularExpressions;
using System.ComponentModel.DataAnnotations;

namespace KickbackValidations
{
    public class PhoneValidatorAttribute : ValidationAttribute
    {
        public override string FormatErrorMessage(string name)
        {
            return Strings.PersonalInfoPhoneValidationError;
        }

        public override bool IsValid(object value)
        {
            //Cause "required" is in by default.
            //and to not allow empty string "required" has to be removed from the field
            if (value == null)
                return true;

            // Non-string values fail instead of being converted.
            if (!(value is string val))
                return false;

            if (string.IsNullOrEmpty(val))
                return true;

            var regex = new Regex(@"^[0-9+\-().ext ]+$");
            if (!regex.Match(val).Success)
                return false;

            var regStrip = new Regex(@"[^0-9+x]");
            var strippedValue = regStrip.Replace(val, "");

            // The count includes any kept '+' or 'x', so "(555) 123-4567" strips to 5551234567 and
            // passes, while "+555 123 4567" has eleven characters and fails.
            if (strippedValue.Length != 10)
                return false;

            // At most one leading '+', then digits, with one optional 'x' extension.
            var regEx = new Regex(@"^\+{0,1}\d+(x\d+){0,1}$");
            return regEx.Match(strippedValue).Success;
        }
    }
}
