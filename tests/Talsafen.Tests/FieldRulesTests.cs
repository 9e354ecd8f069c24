/*
 * Pins down, with direct calls and fixed inputs, the validators, converters and helpers behind the
 * sign-in and sign-up fields and the card barcode. No app host is needed. Format validators let
 * blank input through and leave emptiness to Required. Two small ViewModelBase subclasses, built
 * with nulls for every constructor argument, show how validation results are kept per property.
 * They also show that a nested object's own results are filed under the member names it reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talsafen.Converters;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Models;
using System.ComponentModel.DataAnnotations;
using KickbackValidations;
using Talsafen.Validation;
using Talsafen.ViewModels;
using Xunit;

namespace Talsafen.Tests
{
    // The rules behind the sign-in and enrolment fields and the member card's barcode.
    public class FieldRulesTests
    {
        /// <summary>
        /// Empty is valid, ZIP+4 is accepted, four digits fail, and a Canadian code passes only
        /// when the second constructor argument is true.
        /// </summary>
        [Theory]
        [InlineData("12345", false, true)]
        [InlineData("12345-6789", false, true)]
        [InlineData("1234", false, false)]
        [InlineData("K1A 0B1", false, false)]
        [InlineData("K1A 0B1", true, true)]
        [InlineData("", false, true)]
        public void ZipCodeValidatorAcceptsUsZipsAndCanadianCodesOnlyWhenAllowed(string zip, bool canada, bool valid)
        {
            Assert.Equal(valid, new ZipCodeValidator("Zip", canada).IsValid(zip));
        }

        [Theory]
        [InlineData("1234-5678-9012-3456", true)]
        [InlineData("(555) 123-4567", true)]
        [InlineData("12345", false)]
        [InlineData("555123456a", false)]
        [InlineData("", true)]
        public void SignInAcceptsACardOfAConfiguredLengthOrAPhone(string input, bool valid)
        {
            // Each input is checked for its verdict, and every case also checks that the error
            // message names the length 16.
            var v = new CardOrPhoneValidator();
            Assert.Equal(valid, v.IsValid(input));
            Assert.Contains("16", v.ErrorMessage);
        }

        [Fact]
        public void CardAndPhoneValidatorsKeepToTheirOwnForm()
        {
            // The constructor takes the allowed card lengths; spaces are ignored, and a ten-digit
            // phone is not a card of length 16 or 19.
            Assert.True(new KickbackCardValidator(new[] { 16, 19 }).IsValid("1234 5678 9012 3456"));
            Assert.False(new KickbackCardValidator(new[] { 16, 19 }).IsValid("5551234567"));
            // Dots are accepted as phone separators, while a seven-digit number fails;
            // apostrophes, hyphens, commas and periods pass the special-character check, and angle
            // brackets do not.
            Assert.True(new PhoneValidatorAttribute().IsValid("555.123.4567"));
            Assert.False(new PhoneValidatorAttribute().IsValid("555-1234"));
            Assert.True(new SpecialCharacterValidator().IsValid("O'Neil-Smith, Jr."));
            Assert.False(new SpecialCharacterValidator().IsValid("Smith<script>"));
        }

        [Fact]
        public void EmailValidatorLeavesBlankToTheRequiredCheck()
        {
            var v = new EmailValidator();
            // A whitespace-only value passes, so emptiness is reported by the Required check
            // alone.
            Assert.True(v.IsValid(" "));
            Assert.True(v.IsValid("member@example.com"));
            Assert.False(v.IsValid("member.example.com"));
        }

        [Fact]
        public void EntryConvertersFormatAndStripDigits()
        {
            // The phone converter rewrites any punctuation into 3-3-4 with dashes, and input too
            // short for that passes through unchanged; ConvertBack strips the dashes.
            Assert.Equal("555-123-4567", new PhoneNumberConverter().Convert("(555) 1234567", null, null, null));
            Assert.Equal("55", new PhoneNumberConverter().Convert("55", null, null, null));
            Assert.Equal("5551234567", new PhoneNumberConverter().ConvertBack("555-123-4567", null, null, null));
            // The card converter groups digits in fours; a ninth digit gets its own group, and
            // eight digits end without a trailing dash.
            Assert.Equal("1234-5678-9", new CardEntryConverter().Convert("123456789", null, null, null));
            Assert.Equal("1234-5678", new CardEntryConverter().Convert("12345678", null, null, null));
            Assert.Equal("123456789", new CardEntryConverter().ConvertBack("1234-5678-9", null, null, null));
            // The parameter caps the number of digits kept, so "3" gives 123, while "0" keeps all
            // four.
            Assert.Equal("123", new DigitsOnlyConverter().Convert("1a2b3c4", null, "3", null));
            Assert.Equal("1234", new DigitsOnlyConverter().Convert("1a2b3c4", null, "0", null));
        }

        [Fact]
        public void BarcodeOfTheCardIsAUpcAWithItsCheckDigit()
        {
            // UPC-A check digit for 03600029145: odd positions 0+6+0+2+1+5=14, times 3 is 42, plus
            // even positions 3+0+0+9+4=16 gives 58, and 60-58 is 2; all zeros give 0, not 10.
            Assert.Equal(2, BarcodeUtils.CheckDigit("03600029145"));
            Assert.Equal(0, BarcodeUtils.CheckDigit("00000000000"));
            // A 16-digit card yields a 12-digit code ending in its own check digit (40123456789
            // gives 3), while a 12-digit input yields all zeros.
            Assert.Equal("401234567893", BarcodeUtils.To2UPC_A("7000000123456789"));
            Assert.Equal("000000000000", BarcodeUtils.To2UPC_A("700000012345"));
        }

        [Fact]
        public void StringExtensionsParseSettingsValues()
        {
            // An unparsable number falls back to the given default; "0" and "false" read as false,
            // and "1" and "True" read as true.
            Assert.Equal(42, "42".ToInt64(7));
            Assert.Equal(7, "x".ToInt64(7));
            Assert.False("false".ToBoolean());
            Assert.False("0".ToBoolean());
            Assert.True("1".ToBoolean());
            Assert.True("True".ToBoolean());
            Assert.Equal("Abc", "abc".FirstLetterToUpper());
        }

        class CardForm : ViewModelBase
        {
            public CardForm() : base(null, null, null, null) { }
            [Required, CardOrPhoneValidator] public string Card { get; set; }
        }

        [Fact]
        public void ViewModelBaseKeepsFieldErrors()
        {
            var vm = new CardForm();
            // ValidateProperty checks a value against the property's attributes without setting
            // it; "123" fails with a message naming 16, and a valid phone clears the error.
            vm.ValidateProperty("123", nameof(CardForm.Card));
            Assert.True(vm.HasErrors);
            Assert.Contains("16", Assert.Single(vm.GetErrors(nameof(CardForm.Card)).Cast<string>()));
            vm.ValidateProperty("5551234567", nameof(CardForm.Card));
            Assert.False(vm.HasErrors);

            // ValidateEnrollmentField writes one message into ErrorText, with Required reported
            // before the zip format check, and null once the value is valid; HasErrors stays
            // false.
            var zip = new EnrollmentField<string>("zip", "Zip", isRequired: true, validations: new ValidationAttribute[] { new ZipCodeValidator("Zip") });
            vm.ValidateEnrollmentField(zip);
            Assert.Equal("Required field", zip.ErrorText);
            zip.Value = "1234";
            vm.ValidateEnrollmentField(zip);
            Assert.Contains("zip code", zip.ErrorText);
            zip.Value = "12345";
            vm.ValidateEnrollmentField(zip);
            Assert.Null(zip.ErrorText);
            Assert.False(vm.HasErrors);
        }

        // An address that reports its own members, and a general message.
        class Street : IValidatableObject
        {
            public string Text { get; set; }
            /// <summary>
            /// RegularExpressionAttribute matches the value's string form, so ToString returning
            /// Text is what the pattern sees.
            /// </summary>
            public override string ToString() => Text;
            /// <summary>
            /// Both results are returned whatever Text holds: one tied to the member Zip and one
            /// general.
            /// </summary>
            public IEnumerable<ValidationResult> Validate(ValidationContext context) =>
                new[] { new ValidationResult("Zip is required", new[] { "Zip" }), new ValidationResult("The address is incomplete") };
        }

        class AddressForm : ViewModelBase
        {
            public AddressForm() : base(null, null, null, null) { }
            [RegularExpression(@"^\d+ .+$", ErrorMessage = "Start with the house number")] public Street Address { get; set; }
        }

        [Fact]
        public void ANestedObjectsErrorsAreReplacedOnEachCheckAndTheErrorsListIsNotified()
        {
            var vm = new AddressForm();
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            vm.ValidateProperty(new Street { Text = "12 Elm St" }, nameof(AddressForm.Address));
            // The second check replaces the first's errors, so the general message is not doubled;
            // Zip's result is filed under "Zip", and the Errors property raises PropertyChanged.
            vm.ValidateProperty(new Street { Text = "Elm St" }, nameof(AddressForm.Address));
            Assert.Equal(new[] { "The address is incomplete", "Start with the house number" }, vm.GetErrors(nameof(AddressForm.Address)).Cast<string>());
            Assert.Equal(new[] { "Zip is required" }, vm.GetErrors("Zip").Cast<string>());
            Assert.Contains(nameof(vm.Errors), changed);
        }

        [Fact]
        public void AgeCountsWholeYears()
        {
            var today = DateTime.Now;
            Assert.Equal(21, today.AddYears(-21).GetAge());
            // Adding two days puts the 21st birthday still ahead, so only 20 whole years have
            // passed.
            Assert.Equal(20, today.AddYears(-21).AddDays(2).GetAge());
        }
    }
}
