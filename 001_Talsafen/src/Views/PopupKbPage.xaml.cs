/*
 * Builds a popup page entirely in code. InitializeComponent creates an entry style, one data
 * template per field kind, a template selector and a resource dictionary, then a framed vertical
 * layout whose title, message, input fields, radio options, cancel and submit buttons and bottom
 * link all bind to properties under "Args" on the binding context. The input fields are generated
 * from Args.InputFields by BindableLayout, with the selector choosing a template for each item.
 * When the page appears, OnAppearing walks the generated views to focus the first entry and chain
 * Next focus through the rest. A static page reference plus a registered name scope let the static
 * FindByName resolve named elements from cells.
 */
using System;
using Talsafen.Controls;
using Talsafen.DataTemplateSelectors;
using Talsafen.Effects;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    public partial class PopupKbPage : PopupPage
    {
        /// <summary>
        /// Resolves the cell's StyleId in thisPopupPage's name scope, where only "thisPopupPage",
        /// "StackLayoutMain" and "EntryStack" are registered; a page must have been constructed
        /// first, or thisPopupPage is null and the call throws.
        /// </summary>
        public static T FindByName<T>(Forms9Patch.Cell<T> cell) where T : BindableObject
        {
            return thisPopupPage.FindByName<T>(cell.StyleId);
        }



        /// <summary>
        /// Assigned at the end of every InitializeComponent run, so it refers to the most recently
        /// constructed page, not necessarily the one on screen.
        /// </summary>
        public static PopupKbPage thisPopupPage = null;

        /// <summary>
        /// Both layouts are kept as fields because they are registered in the name scope, and
        /// OnAppearing reads EntryStack's generated children.
        /// </summary>
        private StackLayout StackLayoutMain;
        private StackLayout EntryStack;

        public PopupKbPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Stays true until the first FloatingPlaceholderEntry is found, so only that entry
            // receives focus.
            bool acceptInput = true;
            // Pickers and other views are skipped, but the index test counts all children: for
            // [entry A, date picker, entry B], A gets focus with NextFocus set to the picker, and
            // B, being last, gets Done and the submit command.
            for (var i = 0; i < EntryStack.Children.Count; i++)
            {
                var entry = EntryStack.Children[i] as FloatingPlaceholderEntry;
                if (entry == null)
                    continue;

                if (acceptInput)
                {
                    acceptInput = false;
                    entry.SetFocus();
                }
                // If the final child is not an entry, no entry is given the Done return type or
                // the return command.
                if (i < EntryStack.Children.Count - 1)
                {
                    entry.NextFocus = EntryStack.Children[i + 1];
                } else
                {
                    entry.ReturnType = ReturnType.Done;
                    // The binding source is the BindingContext captured at this moment, so
                    // pressing return runs the same Args.SubmitCommand as the submit button; a
                    // later BindingContext change does not update this binding.
                    entry.SetBinding(FloatingPlaceholderEntry.ReturnCommandProperty, new Binding("Args.SubmitCommand", BindingMode.Default, null, null, null, BindingContext));
                }
            }
        }

        /// <summary>
        /// Order matters here: Resources must be assigned before the layouts are built, because
        /// templates call FindConverter and read Resources when BindableLayout instantiates them.
        /// The keys "FloatingPlaceholderElement", "NotIsNullOrEmpty" and "PopupButton" must exist
        /// in the application resources. Background taps do not close the popup; they go to
        /// Args.BackgroundClickedCommand instead.
        /// </summary>
        private void InitializeComponent()
        {
            var entryStyle = new Style(typeof(FloatingPlaceholderEntry))
            {
                ApplyToDerivedTypes = true,
                BasedOn = (Style)FindResource("FloatingPlaceholderElement")
            };
            entryStyle.Setters.Add(new Setter { Property = FloatingPlaceholderElement.TitleTextColorProperty, Value = Color.Black });
            entryStyle.Setters.Add(new Setter { Property = ValidatableElement.BorderColorProperty, Value = ResxColor("CardEntryEditBorderColor") });
            entryStyle.Setters.Add(new Setter { Property = ValidatableElement.InstantValidationProperty, Value = true });
            entryStyle.Setters.Add(new Setter { Property = FloatingPlaceholderEntry.ReturnTypeProperty, Value = ReturnType.Next });
            entryStyle.Setters.Add(new Setter { Property = ValidatableElement.ErrorColorProperty, Value = ResxColor("CardEntryEditErrorBorderColor") });

            var entryTemplate = CreateTextEntryTemplate();
            var passwordTemplate = CreatePasswordEntryTemplate();
            var cardNumberTemplate = CreateCardEntryTemplate();
            var numericTemplate = CreateNumericEntryTemplate();
            var cardOrPhoneTemplate = new DataTemplate(() => LightInfoPopupPage.CreateCardOrPhoneEntry(new object[] { this }));
            var phoneTemplate = CreateFloatingPlaceholderPhoneEntryView();
            var dateTemplate = CreateFloatingPlaceholderDatePickerView();
            var stateTemplate = CreateFloatingTitleStatesPickerView();
            var countryTemplate = CreateCountryPickerTemplate();
            var emailTemplate = CreateEmailEntryTemplate();
            var zipProvidenceTemplate = CreateZipEntryTemplate();
            var zipTemplate = CreateNumericZipEntryTemplate();

            var enrollmentFieldTemplateSelector = new EnrollmentFieldTemplateSelector
            {
                CardNumberTemplate = cardNumberTemplate,
                NumericTemplate = numericTemplate,
                CardOrPhoneTemplate = cardOrPhoneTemplate,
                CountryTemplate = countryTemplate,
                DateTemplate = dateTemplate,
                EmailTemplate = emailTemplate,
                EntryTemplate = entryTemplate,
                PasswordTemplate = passwordTemplate,
                PhoneTemplate = phoneTemplate,
                StateTemplate = stateTemplate,
                ZipProvidenceTemplate = zipProvidenceTemplate,
                ZipTemplate = zipTemplate
            };

            var resources = new ResourceDictionary();
            resources.Add(entryStyle);
            resources.Add("EntryTemplate", entryTemplate);
            resources.Add("PasswordTemplate", passwordTemplate);
            resources.Add("CardNumberTemplate", cardNumberTemplate);
            resources.Add("NumericTemplate", numericTemplate);
            resources.Add("CardOrPhoneTemplate", cardOrPhoneTemplate);
            resources.Add("PhoneTemplate", phoneTemplate);
            resources.Add("DateTemplate", dateTemplate);
            resources.Add("StateTemplate", stateTemplate);
            resources.Add("CountryTemplate", countryTemplate);
            resources.Add("EmailTemplate", emailTemplate);
            resources.Add("ZipProvidenceTemplate", zipProvidenceTemplate);
            resources.Add("ZipTemplate", zipTemplate);
            resources.Add("enrollmentFieldTemplateSelector", enrollmentFieldTemplateSelector);
            Resources = resources;

            this.SetBinding(BackgroundClickedCommandProperty, "Args.BackgroundClickedCommand");
            CloseWhenBackgroundIsClicked = false;
            Animation = new ScaleAnimation
            {
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true,
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8
            };

            var notIsNullOrEmpty = (IValueConverter)FindResource("NotIsNullOrEmpty");

            StackLayoutMain = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 15,
                StyleId = "StackLayoutMain"
            };

            var titleLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)ResxColor("PopupTextColor")
            };
            titleLabel.SetBinding(Label.TextProperty, "Args.Title");
            titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Args.Title", converter: notIsNullOrEmpty));
            StackLayoutMain.Children.Add(titleLabel);

            var messageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)ResxColor("PopupTextColor")
            };
            messageLabel.SetBinding(Label.TextProperty, "Args.Message");
            messageLabel.SetBinding(Label.HorizontalTextAlignmentProperty, "Args.TextAlignmentProperty");
            messageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Args.Message", converter: notIsNullOrEmpty));
            StackLayoutMain.Children.Add(messageLabel);

            EntryStack = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                Spacing = 15,
                StyleId = "EntryStack"
            };
            BindableLayout.SetItemTemplateSelector(EntryStack, enrollmentFieldTemplateSelector);
            EntryStack.SetBinding(BindableLayout.ItemsSourceProperty, "Args.InputFields");
            EntryStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Args.InputFields", converter: notIsNullOrEmpty));
            StackLayoutMain.Children.Add(EntryStack);

            var radioButtonStack = new StackLayout { Spacing = 10 };
            radioButtonStack.SetBinding(BindableLayout.ItemsSourceProperty, "Args.RadioButtons");
            radioButtonStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Args.RadioButtons", converter: notIsNullOrEmpty));
            var radioLabelStyle = new Style(typeof(Label));
            radioLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            radioButtonStack.Resources.Add(radioLabelStyle);
            BindableLayout.SetItemTemplate(radioButtonStack, CreateRadioOptionTemplate());
            StackLayoutMain.Children.Add(radioButtonStack);

            var buttonStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var cancelButton = new PopupButton
            {
                Padding = new Thickness(20, 0, 20, 0),
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("PopupButton")
            };
            cancelButton.SetBinding(Button.TextProperty, "Args.CancelText");
            cancelButton.SetBinding(Button.CommandProperty, "Args.CancelCommand");
            cancelButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Args.CancelText", converter: notIsNullOrEmpty));
            buttonStack.Children.Add(cancelButton);

            buttonStack.Children.Add(new Label { HorizontalOptions = LayoutOptions.CenterAndExpand });

            var submitButton = new PopupButton
            {
                Padding = new Thickness(20, 0, 20, 0),
                CommandParameter = this,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)FindResource("PopupButton")
            };
            submitButton.SetBinding(Button.TextProperty, "Args.SubmitText");
            submitButton.SetBinding(Button.CommandProperty, "Args.SubmitCommand");
            submitButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Args.SubmitText", converter: notIsNullOrEmpty));
            buttonStack.Children.Add(submitButton);

            StackLayoutMain.Children.Add(buttonStack);

            var bottomLinkLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline,
                TextColor = Color.DarkBlue
            };
            bottomLinkLabel.SetBinding(Label.TextProperty, "Args.BottomLinkText");
            bottomLinkLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Args.BottomLinkText", converter: notIsNullOrEmpty));
            var bottomLinkTap = new TapGestureRecognizer();
            bottomLinkTap.SetBinding(TapGestureRecognizer.CommandProperty, "Args.BottomLinkCommand");
            bottomLinkLabel.GestureRecognizers.Add(bottomLinkTap);
            StackLayoutMain.Children.Add(bottomLinkLabel);

            Content = new Frame
            {
                BackgroundColor = (Color)ResxColor("PopupBackgroundColor"),
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 310,
                Content = StackLayoutMain
            };

            StyleId = "thisPopupPage";
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("thisPopupPage", this);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("StackLayoutMain", StackLayoutMain);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("EntryStack", EntryStack);
            thisPopupPage = this;
        }

        /// <summary>
        /// Reads only application-level resources; the dictionary indexer throws when the key is
        /// missing.
        /// </summary>
        private static object FindResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static object ResxColor(string name)
        {
            // Invokes the Resx.ColorsExtension markup extension directly with no service provider;
            // callers cast the result to Color where a typed value is needed.
            return ((IMarkupExtension)new Resx.ColorsExtension { Text = name }).ProvideValue(null);
        }

        private DataTemplate CreateTextEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                // Besides the shared field bindings, this template uses a keyboard that
                // capitalizes each word.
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
                // The input is masked, uses a numeric keyboard and carries the
                // ShowHidePasswordEffect.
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
                // The converter is looked up when each entry is created, so Value passes through
                // CardEntryConverter in both directions.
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

        /// <summary>
        /// Binding paths are relative to each item of Args.InputFields; "." hands the whole field
        /// object to the control as its EnrollmentField, while ErrorText, IsEnabled, IsVisible and
        /// Label mirror the item's properties.
        /// </summary>
        private static FloatingPlaceholderEntry CreateFieldEntry(IValueConverter valueConverter)
        {
            var entry = new FloatingPlaceholderEntry();
            entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value", converter: valueConverter));
            entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding("."));
            entry.SetBinding(ValidatableElement.ErrorTextProperty, new Binding("ErrorText"));
            entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            entry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
            entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, new Binding("Label"));
            return entry;
        }

        private IValueConverter FindConverter(string key)
        {
            // Page resources are searched before application resources; if the key is in neither,
            // the final lookup throws.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (IValueConverter)value;
            }

            return (IValueConverter)Application.Current.Resources[key];
        }

        // PHONE NUMBER ENTRY VIEW
        private DataTemplate CreateFloatingPlaceholderPhoneEntryView()
        {
            return new DataTemplate(() =>
            {
                object converter;
                // Unlike FindConverter, a missing converter leaves the variable null, and the
                // binding then passes Value through unconverted.
                if (!Resources.TryGetValue("PhoneNumberConverter", out converter))
                    Application.Current?.Resources?.TryGetValue("PhoneNumberConverter", out converter);

                var entry = new FloatingPlaceholderEntry();
                entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value", converter: converter as IValueConverter));
                entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                entry.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                entry.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                entry.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Telephone);
                // Caps typed text at 12 characters.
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
                // Sets a fixed lower bound on the dates the picker offers.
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
                // Keeps any StyleId the picker already has and otherwise names it "StatePicker".
                if (statePicker.StyleId == null)
                    statePicker.StyleId = "StatePicker";
                statePicker.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                statePicker.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                statePicker.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                statePicker.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                statePicker.SetValue(FloatingTitlePicker.ItemDisplayBindingProperty, "State");
                // The item's own context is the field, so the list of states is taken from the
                // page's BindingContext.States instead.
                statePicker.SetBinding(FloatingTitlePicker.ItemsSourceProperty, new Binding("BindingContext.States", source: this));
                statePicker.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
                // Two-way binding writes the chosen state object back into the field's Value.
                statePicker.SetBinding(FloatingTitlePicker.SelectedItemProperty, new Binding("Value", BindingMode.TwoWay));
                return statePicker;
            });
        }

        private DataTemplate CreateCountryPickerTemplate()
        {
            return new DataTemplate(() =>
            {
                var picker = new FloatingTitlePicker { StyleId = "CountryPicker" };
                picker.SetBinding(ValidatableElement.EnrollmentFieldProperty, ".");
                picker.SetBinding(ValidatableElement.ErrorTextProperty, "ErrorText");
                picker.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                picker.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                // As with states, the countries list comes from the page's binding context rather
                // than from the field item.
                picker.SetBinding(FloatingTitlePicker.ItemsSourceProperty, new Binding("BindingContext.Countries", source: this));
                picker.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, "Label");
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
                // Allows up to 10 characters with capitalized letters, whereas the numeric zip
                // template allows 5 digits; both use the StyleId "ZipEntry".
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
                // Each radio option shows the item's Name, and IsChecked is bound two-way so that
                // selecting an option updates the item.
                radioButton.SetBinding(RadioButton.ContentProperty, "Name");
                radioButton.SetBinding(RadioButton.IsCheckedProperty, "IsChecked", BindingMode.TwoWay);
                return radioButton;
            });
        }
    }
}
