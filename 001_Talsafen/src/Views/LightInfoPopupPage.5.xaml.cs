using Talsafen.ApiClients;
using Talsafen.Controls;
using Talsafen.Models;
using Talsafen.Models.LightningGameModels;
using Talsafen.Resx;
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class LightInfoPopupPage : Rg.Plugins.Popup.Pages.PopupPage {
        public LightInfoPopupPage () {
            InitializeComponent ();
        }

        /// <summary>
        /// Does nothing unless the page's BindingContext is a LightInfoViewModel.
        /// </summary>
        protected void OnTextChanged(FloatingEntry fe)
        {
	        if (this.BindingContext is ViewModels.LightInfoViewModel executionerViewModel)
	        {
				executionerViewModel.OnChangedCommand(fe);
			}
        }

		/// <summary>
		/// Only a GenericViewModel context dismisses the notice; any other context makes the tap a
		/// no-op.
		/// </summary>
		void Iamconfirmed_Clicked (object sender, System.EventArgs e) {
			if (BindingContext is ViewModels.GenericViewModel vm)
				vm.DismissHudLightInfo (vm.LightData.UTID, vm.LightData.LightId);

		}

		DataTemplate CreateStatePickerTemplate () {
			return new DataTemplate (() => {
				var statePicker = new FloatingTitlePicker { StyleId = "StatePicker" };
				// TwoWay so a picked item writes back into the field's Value; the other bindings
				// only read from the field.
				statePicker.SetBinding (FloatingTitlePicker.SelectedItemProperty, new Binding ("Value", BindingMode.TwoWay));
				statePicker.SetValue (FloatingPlaceholderElement.TitleTextColorProperty, Color.Black);
				statePicker.SetBinding (FloatingPlaceholderElement.PlaceholderProperty, new Binding ("Label"));
				statePicker.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsVisible"));
				// Binding "." hands the whole field object to the control, so validation sees the
				// field, not just its value.
				statePicker.SetBinding (ValidatableElement.EnrollmentFieldProperty, new Binding ("."));
				statePicker.SetBinding (ValidatableElement.ErrorTextProperty, new Binding ("ErrorText"));
				statePicker.SetBinding (VisualElement.IsEnabledProperty, new Binding ("IsEnabled"));
				// ItemsSource binds through the page's BindingContext, not the item's, because
				// each template instance's context is the enrollment field itself; re-pointing
				// BindingContext updates the list.
				statePicker.SetBinding (FloatingTitlePicker.ItemsSourceProperty, new Binding ("BindingContext.States", source: this));
				// Items are shown by their State property; the country picker sets no display
				// binding, so its items show as themselves.
				statePicker.SetValue (FloatingTitlePicker.ItemDisplayBindingProperty, "State");
				return statePicker;
			});
		}

		DataTemplate CreateCountryPickerTemplate () {
			return new DataTemplate (() => {
				var countryPicker = new FloatingTitlePicker { StyleId = "CountryPicker" };
				countryPicker.SetBinding (FloatingTitlePicker.SelectedItemProperty, new Binding ("Value", BindingMode.TwoWay));
				countryPicker.SetValue (FloatingPlaceholderElement.TitleTextColorProperty, Color.Black);
				countryPicker.SetBinding (FloatingPlaceholderElement.PlaceholderProperty, new Binding ("Label"));
				countryPicker.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsVisible"));
				countryPicker.SetBinding (ValidatableElement.EnrollmentFieldProperty, new Binding ("."));
				countryPicker.SetBinding (ValidatableElement.ErrorTextProperty, new Binding ("ErrorText"));
				countryPicker.SetBinding (VisualElement.IsEnabledProperty, new Binding ("IsEnabled"));
				countryPicker.SetBinding (FloatingTitlePicker.ItemsSourceProperty, new Binding ("BindingContext.Countries", source: this));
				return countryPicker;
			});
		}

		DataTemplate CreateEmailEntryTemplate () {
			return new DataTemplate (() => {
				var emailEntry = new FloatingPlaceholderEntry ();
				// Default mode is used here, unlike the pickers' explicit TwoWay, so how typed
				// text reaches Value depends on the property's own default.
				emailEntry.SetBinding (FloatingPlaceholderEntry.TextProperty, new Binding ("Value"));
				emailEntry.SetBinding (FloatingPlaceholderElement.PlaceholderProperty, new Binding ("Label"));
				emailEntry.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsVisible"));
				emailEntry.SetBinding (ValidatableElement.EnrollmentFieldProperty, new Binding ("."));
				emailEntry.SetBinding (ValidatableElement.ErrorTextProperty, new Binding ("ErrorText"));
				emailEntry.SetBinding (VisualElement.IsEnabledProperty, new Binding ("IsEnabled"));
				emailEntry.SetValue (FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Email);
				return emailEntry;
			});
		}
	}
}
