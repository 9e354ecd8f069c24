using Rg.Plugins.Popup.Animations.Interfaces;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Interfaces;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Talsafen.Services.Validation;
using Talsafen.Models;

using Talsafen.Services.CheckPermission;
using System.IO;
using Newtonsoft.Json;
using Talsafen.ViewModels;
using Talsafen.Controls;
using Talsafen.Effects;

namespace Talsafen.Views
{
	public partial class PopupKbPage : PopupPage
	{
        public PopupKbPage ()
		{
			InitializeComponent();
		}

        private DataTemplate CreateTextEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                var entry = CreateFieldEntry(null);
                // Only plain text fields set the title colour; the other templates keep the
                // default.
                entry.SetValue(FloatingPlaceholderElement.TitleTextColorProperty, Color.Black);
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.CapitalizeWord));
                return entry;
            });
        }

        private DataTemplate CreatePasswordEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                var entry = CreateFieldEntry(null);
                // The entry is masked first; the effect then lets the user reveal the numeric PIN.
                entry.SetValue(FloatingPlaceholderEntry.IsPasswordProperty, true);
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
                entry.Effects.Add(new ShowHidePasswordEffect());
                return entry;
            });
        }

        private DataTemplate CreateCardEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                // The converter is looked up each time the template creates an entry, so the card
                // number shown is formatted from the bound Value.
                var entry = CreateFieldEntry(FindConverter("CardEntryConverter"));
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
                return entry;
            });
        }

        private DataTemplate CreateNumericEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                var entry = CreateFieldEntry(null);
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
                return entry;
            });
        }

        private static FloatingPlaceholderEntry CreateFieldEntry(IValueConverter valueConverter)
        {
            var entry = new FloatingPlaceholderEntry();
            // A null converter leaves Value shown as it is; only the card template passes one.
            entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value", converter: valueConverter));
            // The whole field item is bound, not one property, so the validation attached to the
            // entry can reach every part of the field.
            entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding("."));
            entry.SetBinding(ValidatableElement.ErrorTextProperty, new Binding("ErrorText"));
            entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            entry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
            entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, new Binding("Label"));
            return entry;
        }

        private IValueConverter FindConverter(string key)
        {
            // Page-level resources are checked first, so a converter declared on this page
            // overrides an application-wide one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (IValueConverter)value;
            }

            // Reached only when the page's own resources lack the key; the indexer throws if the
            // application resources lack it too, and the cast throws if the entry is not an
            // IValueConverter.
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
