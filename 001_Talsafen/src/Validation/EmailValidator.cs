/*
 * Wraps the framework EmailAddressAttribute so that blank input is accepted, while reusing its
 * error message and formatting.
 */
using System.ComponentModel.DataAnnotations;
namespace Talsafen.Validation
{
    public class EmailValidator : ValidationAttribute
    {
        private EmailAddressAttribute validator = new EmailAddressAttribute();

        public EmailValidator()
        {
            ErrorMessage = validator.ErrorMessage;
        }

        public override bool IsValid(object value)
        {
            // Non-string values also pass here, because the as cast yields null.
            if (string.IsNullOrWhiteSpace(value as string))
                return true;
            return validator.IsValid(value);
            
        }

        public override string FormatErrorMessage(string name)
        {
            return validator.FormatErrorMessage(name);
        }

    }
}
