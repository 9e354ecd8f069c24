using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

using Talsafen.Controls;
using Talsafen.Effects;
using Talsafen.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
	public partial class LightInfoPopupPage : PopupPage
	{
		private DataTemplate CreateTextEntryTemplate()
		{
			// The factory runs once per created view, so every field gets its own entry and
			// bindings.
			return new DataTemplate(() =>
			{
				var entry = CreateFieldEntry(null);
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
				entry.SetValue(FloatingPlaceholderEntry.IsPasswordProperty, true);
				entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.CapitalizeNone));
				entry.Effects.Add(new ShowHidePasswordEffect());
				return entry;
			});
		}

		private DataTemplate CreateCardEntryTemplate()
		{
			return new DataTemplate(() =>
			{
				// If "CardEntryConverter" is missing or isn't an IValueConverter, the cast yields
				// null and the value binds without conversion.
				var entry = CreateFieldEntry(FindResource("CardEntryConverter") as IValueConverter);
				entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
				return entry;
			});
		}

		/// <summary>
		/// Pass null for a plain two-way value binding.
		/// </summary>
		private FloatingPlaceholderEntry CreateFieldEntry(IValueConverter valueConverter)
		{
			var entry = new FloatingPlaceholderEntry();
			entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value", converter: valueConverter));
			entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, new Binding("Label"));
			entry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
			// Binds to the whole item ("."), not to a property, so the validatable element gets
			// the field object itself.
			entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding("."));
			entry.SetBinding(ValidatableElement.ErrorTextProperty, new Binding("ErrorText"));
			entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
			return entry;
		}

		/// <summary>
		/// Looks the key up in the page's own resources first, then in the application's, so a
		/// page-level entry overrides an app-wide one. Returns null when neither has it.
		/// </summary>
		private object FindResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
