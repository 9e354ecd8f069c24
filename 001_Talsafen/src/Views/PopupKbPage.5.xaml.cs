using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Talsafen.Controls;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupKbPage : PopupPage
    {
        private DataTemplate CreateCountryPickerTemplate()
        {
            // Each template builds a fresh view per use; views cannot be shared between items, so
            // the factory must return a new instance every call.
            return new DataTemplate(() =>
            {
                var picker = new FloatingTitlePicker { StyleId = "CountryPicker" };
                // Binding "." hands the whole field object to the validatable element, so it can
                // track that field's validation state beside the separate ErrorText binding.
                picker.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                picker.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                picker.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                picker.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                // The item source comes from the page's BindingContext, not the field item,
                // because each templated view's BindingContext is the enrollment field; binding
                // with source: this reaches the page-level Countries list.
                picker.SetBinding(FloatingTitlePicker.ItemsSourceProperty, new Binding("BindingContext.Countries", source: this));
                picker.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                // TwoWay writes the chosen country back into the field's Value; without it a
                // selection would stay in the picker only.
                picker.SetBinding(FloatingTitlePicker.SelectedItemProperty, "Value", BindingMode.TwoWay);
                return picker;
            });
        }

        private DataTemplate CreateEmailEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                var entry = new FloatingPlaceholderEntry();
                entry.SetBinding(FloatingPlaceholderEntry.TextProperty, "Value");
                entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                entry.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                entry.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                entry.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Email);
                entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                return entry;
            });
        }

        private DataTemplate CreateZipEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                var entry = new FloatingPlaceholderEntry { StyleId = "ZipEntry" };
                entry.SetBinding(FloatingPlaceholderEntry.TextProperty, "Value");
                entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                entry.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                entry.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                entry.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                // Ten characters, typed with a capitalizing keyboard, so the field's Value
                // receives uppercase postal codes of up to 10 characters.
                entry.SetValue(FloatingPlaceholderEntry.MaxLengthProperty, 10);
                entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.CapitalizeCharacter));
                return entry;
            });
        }

        private DataTemplate CreateNumericZipEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                var entry = new FloatingPlaceholderEntry { StyleId = "ZipEntry" };
                entry.SetBinding(FloatingPlaceholderEntry.TextProperty, "Value");
                entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                entry.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                entry.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                entry.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
                // Five characters with the numeric keyboard covers the digit-only postal code
                // form; longer input is cut off by the entry itself.
                entry.SetValue(FloatingPlaceholderEntry.MaxLengthProperty, 5);
                entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                return entry;
            });
        }

        private DataTemplate CreateRadioOptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var radioButton = new RadioButton();
                radioButton.SetBinding(RadioButton.ContentProperty, "Name");
                // TwoWay lets a tap update the option's IsChecked; the radio group's other buttons
                // clear through the control, and each clears its own item back.
                radioButton.SetBinding(RadioButton.IsCheckedProperty, "IsChecked", BindingMode.TwoWay);
                return radioButton;
            });
        }
    }
}
