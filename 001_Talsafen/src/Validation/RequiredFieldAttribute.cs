/*
 * Validates an EnrollmentField wrapper rather than a raw value. A field that is not required, or
 * is hidden, always passes. Otherwise its value must be non-null and, if it is a string, not
 * blank. Both IsValid overloads apply the same rules, and the context overload reports the failure
 * against the member name.
 */
using System.ComponentModel.DataAnnotations;
using Talsafen.Models;
namespace Talsafen.Validation
{
    public class RequiredFieldAttribute : ValidationAttribute
    {
        /// <summary>
        /// A non-blank ErrorMessage replaces the generated text. Otherwise a member named Email
        /// yields "The Email field is required."
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                return ErrorMessage;

            return "The " + name + " field is required.";

        }

        public override bool IsValid(object value)
        {
            if (!(value is EnrollmentField field))
                return false;
            //skip requiredness if not required or not visible
            if (!field.IsRequired || field.IsHidden)
                return true;
            if (field.GetValue() == null)
                return false;
            if (field.GetValue() is string text && string.IsNullOrWhiteSpace(text))
                return false;

            return true;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Any value that is not an EnrollmentField fails with a fixed message instead of the
            // required-field text.
            if (!(value is EnrollmentField field))
                return new ValidationResult("Invalid property type", new string[] { validationContext.MemberName });
            //skip requiredness if not required or not visible
            if (!field.IsRequired || field.IsHidden)
                return ValidationResult.Success;
            if (field.GetValue() == null)
                return new ValidationResult(FormatErrorMessage(validationContext.MemberName), new string[] { validationContext.MemberName });
            if (field.GetValue() is string && string.IsNullOrWhiteSpace((string)field.GetValue()))
                return new ValidationResult(FormatErrorMessage(validationContext.MemberName), new string[] { validationContext.MemberName });
            return ValidationResult.Success;
        }
    }
}
