using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using Talsafen.Controls;
using Talsafen.Models;
using Xamarin.Forms;
using Xunit;

namespace Talsafen.Tests
{
    // What the sign-up and popup fields rest on: typing reaches the EnrollmentField and its rules.
    // On the phone's main thread, where Forms applies the bindings at once (from another thread it posts them there).
    [Collection("app")]
    public class FloatingFieldTests
    {
        readonly AppHost _host;

        public FloatingFieldTests(AppHost host)
        {
            _host = host;
            OnMain(() => Xamarin.Forms.Forms.Init(new Droid.MainActivity(), null)).Wait(); // headless platform (stubs/Android), with the app's renderers loaded
        }

        Task OnMain(System.Action steps) => _host.OnMain(() => { steps(); return Task.CompletedTask; });

        static T Bound<T>(T view, EnrollmentField field) where T : ValidatableElement
        {
            view.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
            view.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
            view.BindingContext = field;
            return view;
        }

        [Fact]
        public Task TypingUpdatesTheFieldAndRunsItsValidators() => OnMain(() =>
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
        });

        [Fact]
        public Task ACardTypedThroughTheCardConverterShowsFormattedAndSettles() => OnMain(() =>
        {
            var field = new EnrollmentField<string>("cardnumber", "Card Number");
            var entry = new FloatingPlaceholderEntry();
            entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value", converter: new Converters.CardEntryConverter()));
            Bound(entry, field);

            // Typed as the device does, on a thread of its own that Forms takes for the main one (the main loop waits),
            // so a value that never settles fails the test by a timeout instead of holding up the run.
            var main = SynchronizationContext.Current;
            var typing = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(main);
                entry.Text = "7000000000000123";
            }) { IsBackground = true };
            typing.Start();
            Assert.True(typing.Join(5000), "the card number did not settle");
            Assert.Equal("7000000000000123", field.Value);
            Assert.Equal("7000-0000-0000-0123", entry.EntryField.Text);
        });

        [Fact]
        public Task PickersKeepTheFieldValueUntilTheUserPicks() => OnMain(() =>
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
        });
    }
}
