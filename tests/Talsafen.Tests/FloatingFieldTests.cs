using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Talsafen.Controls;
using Talsafen.Models;
using Xamarin.Forms;
using Xunit;

namespace Talsafen.Tests
{
    // What the sign-up and popup fields rest on: typing reaches the EnrollmentField and its rules.
    [Collection("app")]
    public class FloatingFieldTests
    {
        public FloatingFieldTests()
        {
            Xamarin.Forms.Forms.Init(new Droid.MainActivity(), null); // headless platform (stubs/Android), with the app's renderers loaded
        }

        static T Bound<T>(T view, EnrollmentField field) where T : ValidatableElement
        {
            view.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
            view.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
            view.BindingContext = field;
            return view;
        }

        [Fact]
        public void TypingUpdatesTheFieldAndRunsItsValidators()
        {
            var field = new EnrollmentField<string>("FirstName", "First name", isRequired: true, validations: new ValidationAttribute[] { new MinLengthAttribute(3) { ErrorMessage = "too short" } });
            var entry = new FloatingPlaceholderEntry { InstantValidation = true };
            entry.SetBinding(FloatingPlaceholderEntry.TextProperty, "Value");
            Bound(entry, field);

            entry.EntryField.Text = "ab";
            Assert.Equal("ab", field.Value);
            Assert.Equal("too short", field.ErrorText);
            Assert.Equal(entry.ErrorColor, entry.EntryField.BorderColor);

            entry.EntryField.Text = "";
            Assert.Equal("Required field", entry.ErrorText);

            entry.EntryField.Text = "abcd";
            Assert.Null(field.ErrorText);
        }

        [Fact]
        public void ACardTypedThroughTheCardConverterShowsFormattedAndSettles()
        {
            var field = new EnrollmentField<string>("cardnumber", "Card Number");
            var entry = new FloatingPlaceholderEntry();
            entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value", converter: new Converters.CardEntryConverter()));
            Bound(entry, field);

            // Typed as on the main thread (bindings apply at once), on a thread of its own so a loop fails the test, not the run.
            var typing = System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(Xamarin.Essentials.DeviceStandIn.MainContext);
                entry.Text = "7000000000000123";
            });
            Assert.True(typing.Wait(5000), "the card number did not settle");
            Assert.Equal("7000000000000123", field.Value);
            Assert.Equal("7000-0000-0000-0123", entry.EntryField.Text);
        }

        [Fact]
        public void PickersKeepTheFieldValueUntilTheUserPicks()
        {
            var state = new EnrollmentField<object>("State", "State", value: "AK");
            var picker = new FloatingTitlePicker();
            picker.SetBinding(FloatingTitlePicker.SelectedItemProperty, "Value");
            Bound(picker, state);
            picker.ItemsSource = new List<string> { "AL", "AK", "AZ" };
            Assert.Equal("AK", state.Value);

            var birthDate = new EnrollmentField<System.DateTime?>("BirthDate", "Birth date");
            var date = new FloatingTitleDatePicker();
            date.SetBinding(FloatingTitleDatePicker.DateProperty, "Value");
            Bound(date, birthDate);
            date.MaximumDate = new System.DateTime(2000, 12, 31);
            Assert.Null(birthDate.Value);
        }
    }
}
