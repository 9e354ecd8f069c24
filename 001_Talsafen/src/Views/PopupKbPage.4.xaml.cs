using System;
using Talsafen.Resx;
using MRT = Talsafen.Resx.MobileResourceStrings;
using Talsafen;
using Talsafen.ViewModels;
using Talsafen.Extensions;
using Talsafen.Controls;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Talsafen.Models;
using FFImageLoading.Forms;

namespace Talsafen.Views
{
    public partial class PopupKbPage : PopupPage
    {
        #region ================== Filtered Views (Enrollment Form usage)

        // STANDARD ENTRY VIEW
        private DataTemplate CreateStandardEntryView()
        {
            // Each call builds a new view whose binding context is one enrollment field exposing
            // Value, Label, ErrorText, IsEnabled and IsVisible.
            return new DataTemplate(() =>
            {
                var entry = new FloatingPlaceholderEntry();
                entry.SetBinding(FloatingPlaceholderEntry.TextProperty, "Value");
                // Binding to "." passes the whole field object, not one property, so validation
                // can read the field itself.
                entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                entry.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                entry.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                entry.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                // The numeric keyboard only limits the on-screen keys; the bound Value still
                // receives text.
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
                entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                return entry;
            });
        }

        // PHONE NUMBER ENTRY VIEW
        private DataTemplate CreateFloatingPlaceholderPhoneEntryView()
        {
            return new DataTemplate(() =>
            {
                object converter;
                // Page resources are checked first, then application resources. If neither has the
                // converter, it stays null and Value binds without conversion.
                if (!Resources.TryGetValue("PhoneNumberConverter", out converter))
                    Application.Current?.Resources?.TryGetValue("PhoneNumberConverter", out converter);

                var entry = new FloatingPlaceholderEntry();
                entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value", converter: converter as IValueConverter));
                entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                entry.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                entry.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                entry.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Telephone);
                // This caps typed length at 12 characters; for example, ten digits plus two
                // separators is exactly 12.
                entry.SetValue(FloatingPlaceholderEntry.MaxLengthProperty, 12);
                entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                return entry;
            });
        }

        // DATE ENTRY VIEW
        private DataTemplate CreateFloatingPlaceholderDatePickerView()
        {
            return new DataTemplate(() =>
            {
                var picker = new FloatingTitleDatePicker();
                picker.SetBinding(FloatingTitleDatePicker.DateProperty, "Value");
                picker.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                picker.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                picker.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                picker.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                // Dates before this cannot be picked for the birth date.
                picker.SetValue(FloatingTitleDatePicker.MinimumDateProperty, new DateTime(1930, 1, 1));
                picker.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                return picker;
            });
        }

        // STATES PICKER VIEW
        private DataTemplate CreateFloatingTitleStatesPickerView()
        {
            return new DataTemplate(() =>
            {
                var statePicker = new FloatingTitlePicker();
                // A default id is set only when none exists, so any id already given is kept.
                if (statePicker.StyleId == null)
                    statePicker.StyleId = "StatePicker";
                statePicker.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                statePicker.SetBinding(ValidatableElement.ErrorTextProperty, ".");
                statePicker.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                statePicker.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                statePicker.SetValue(FloatingTitlePicker.ItemDisplayBindingProperty, "State");
                // The source is the page, so the state list comes from the page's BindingContext
                // rather than from the field the row is bound to.
                statePicker.SetBinding(FloatingTitlePicker.ItemsSourceProperty, new Binding("BindingContext.States", source: this));
                statePicker.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                // TwoWay writes the chosen state back into the field's Value.
                statePicker.SetBinding(FloatingTitlePicker.SelectedItemProperty, new Binding("Value", BindingMode.TwoWay));
                return statePicker;
            });
        }

        #endregion
    }
}
