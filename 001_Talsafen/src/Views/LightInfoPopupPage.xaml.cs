/*
 * Builds a popup form in code: a centred frame holding a two-segment card toggle, a scrolling
 * stack of fields produced from the bound CustomFields collection, a submit button and a
 * forgot-PIN link. InitializeComponent puts converters and one DataTemplate per field kind into
 * the page's resources and hands the templates to an EnrollmentFieldTemplateSelector, which
 * BindableLayout uses to choose each item's view. Every field view binds to the same item
 * properties (Value, Label, IsVisible, ErrorText, IsEnabled and the item itself). A few fields
 * also reach the page's BindingContext for limits or lists. OnAppearing then links the generated
 * entries so Return moves focus forward.
 */
using System;
using System.Reflection;
using Talsafen.Controls;
using Talsafen.Converters;
using Talsafen.DataTemplateSelectors;
using Talsafen.Effects;
using Talsafen.Resx;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using Xamarin.Forms.Xaml.Internals;

namespace Talsafen.Views
{
    public partial class LightInfoPopupPage : PopupPage
    {
        /// <summary>
        /// Holds the page itself and is registered in the page's name scope as "PageLightInfo", so
        /// CreateCardOrPhoneEntry and DateTemplateLoader can find the page by name and bind to its
        /// BindingContext.
        /// </summary>
        private LightInfoPopupPage PageLightInfo;
        /// <summary>
        /// Hosts one generated view per CustomFields item. InitializeComponent creates it first so
        /// it can be registered by name, and OnAppearing walks its children.
        /// </summary>
        private StackLayout EntryStack;

        public LightInfoPopupPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs on every appearance, after BindableLayout has filled EntryStack. Each
        /// FloatingPlaceholderEntry gets NextFocus set to the child after it, whatever that child's
        /// type. If the last child is an entry, it gets a Done key and a binding to SubmitCommand.
        /// Example: for children [entry, datePicker, entry], the first entry's NextFocus is the
        /// picker, the picker is skipped, and the last entry submits. Earlier entries keep
        /// ReturnType.Next from the page's implicit style.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            for (int i = 0; i < EntryStack.Children.Count; i++)
            {
                if (EntryStack.Children[i] is FloatingPlaceholderEntry entry)
                {
                    if (i < EntryStack.Children.Count - 1)
                    {
                        entry.NextFocus = EntryStack.Children[i + 1];
                    }
                    else
                    {
                        entry.ReturnType = ReturnType.Done;
                        // The source is the BindingContext object at this moment, not a path, so a
                        // BindingContext assigned later is not followed until the next appearance
                        // rebinds the property.
                        entry.SetBinding(FloatingPlaceholderEntry.ReturnCommandProperty, new Binding("SubmitCommand", BindingMode.Default, source: BindingContext));
                    }
                }
            }
        }

        /// <summary>
        /// Runs ColorsExtension with Text set to the key and no service provider. Style setters
        /// take the result as object, and other callers cast it to Color.
        /// </summary>
        private static object ColorResource(string key)
        {
            return ((IMarkupExtension)new ColorsExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Same pattern as ColorResource with StringsExtension. Callers cast the result to string.
        /// </summary>
        private static object StringResource(string key)
        {
            return ((IMarkupExtension)new StringsExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Order matters here. The page and EntryStack are registered in a name scope first, so
        /// FindReference and the date loader's ReferenceExtension can later find "PageLightInfo".
        /// Resources are assigned before templates are added, so FindResource can find
        /// CardEntryConverter when a card entry is created. The keyless style becomes an implicit
        /// style for every FloatingPlaceholderEntry on the page, including derived types, and is
        /// based on the application's FloatingPlaceholderElement style. Phone and date templates
        /// use loader objects that carry {template, resources, page} as their parent chain. All
        /// templates are bundled into the selector, which drives EntryStack.
        /// </summary>
        private void InitializeComponent()
        {
            EntryStack = new StackLayout();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("PageLightInfo", this);
            if (StyleId == null)
                StyleId = "PageLightInfo";
            nameScope.RegisterName("EntryStack", EntryStack);
            if (EntryStack.StyleId == null)
                EntryStack.StyleId = "EntryStack";
            PageLightInfo = this;

            var resources = new ResourceDictionary();
            Resources = resources;

            var floatingEntryStyle = new Style(typeof(FloatingPlaceholderEntry))
            {
                BasedOn = (Style)Application.Current.Resources["FloatingPlaceholderElement"],
                ApplyToDerivedTypes = true
            };
            floatingEntryStyle.Setters.Add(new Setter { Property = FloatingPlaceholderElement.TitleTextColorProperty, Value = Color.Black });
            floatingEntryStyle.Setters.Add(new Setter { Property = ValidatableElement.BorderColorProperty, Value = ColorResource("CardEntryEditBorderColor") });
            floatingEntryStyle.Setters.Add(new Setter { Property = ValidatableElement.InstantValidationProperty, Value = true });
            floatingEntryStyle.Setters.Add(new Setter { Property = FloatingPlaceholderEntry.ReturnTypeProperty, Value = ReturnType.Next });
            floatingEntryStyle.Setters.Add(new Setter { Property = ValidatableElement.ErrorColorProperty, Value = ColorResource("CardEntryEditErrorBorderColor") });
            resources.Add(floatingEntryStyle);

            var boolInverter = new BoolInverter();
            resources.Add("BoolInverter", boolInverter);
            resources.Add("PhoneNumberConverter", new PhoneNumberConverter());
            resources.Add("CardEntryConverter", new CardEntryConverter());

            var entryTemplate = CreateTextEntryTemplate();
            resources.Add("EntryTemplate", entryTemplate);

            var passwordTemplate = CreatePasswordEntryTemplate();
            resources.Add("PasswordTemplate", passwordTemplate);

            var cardNumberTemplate = CreateCardEntryTemplate();
            resources.Add("CardNumberTemplate", cardNumberTemplate);

            var cardOrPhoneTemplate = new DataTemplate(() => CreateCardOrPhoneEntry(new object[] { this }));
            resources.Add("CardOrPhoneTemplate", cardOrPhoneTemplate);

            var phoneTemplate = new DataTemplate();
            ((IDataTemplate)phoneTemplate).LoadTemplate = new PhoneTemplateLoader { parentValues = new object[] { phoneTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("PhoneTemplate", phoneTemplate);

            var dateTemplate = new DataTemplate();
            ((IDataTemplate)dateTemplate).LoadTemplate = new DateTemplateLoader { parentValues = new object[] { dateTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("DateTemplate", dateTemplate);

            var stateTemplate = CreateStatePickerTemplate();
            resources.Add("StateTemplate", stateTemplate);

            var countryTemplate = CreateCountryPickerTemplate();
            resources.Add("CountryTemplate", countryTemplate);

            var emailTemplate = CreateEmailEntryTemplate();
            resources.Add("EmailTemplate", emailTemplate);

            var zipProvidenceTemplate = new DataTemplate(CreateZipEntry);
            resources.Add("ZipProvidenceTemplate", zipProvidenceTemplate);

            var zipTemplate = new DataTemplate(CreateNumericZipEntry);
            resources.Add("ZipTemplate", zipTemplate);

            var enrollmentFieldTemplateSelector = new EnrollmentFieldTemplateSelector
            {
                EntryTemplate = entryTemplate,
                PasswordTemplate = passwordTemplate,
                DateTemplate = dateTemplate,
                StateTemplate = stateTemplate,
                CountryTemplate = countryTemplate,
                PhoneTemplate = phoneTemplate,
                EmailTemplate = emailTemplate,
                ZipTemplate = zipTemplate,
                ZipProvidenceTemplate = zipProvidenceTemplate,
                CardNumberTemplate = cardNumberTemplate,
                CardOrPhoneTemplate = cardOrPhoneTemplate
            };
            resources.Add("enrollmentFieldTemplateSelector", enrollmentFieldTemplateSelector);

            CloseWhenBackgroundIsClicked = true;
            Animation = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8,
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true
            };

            var frame = new Frame
            {
                BackgroundColor = (Color)ColorResource("PopupBackgroundColor"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 250d
            };

            var layout = new StackLayout();

            var cardSegments = new Forms9Patch.SegmentedControl
            {
                BackgroundColor = (Color)ColorResource("PersonalInfoSegmentedControlBackgroundColor"),
                TextColor = (Color)ColorResource("PersonalInfoSegmentedControlTextColor"),
                SelectedTextColor = (Color)ColorResource("PersonalInfoSegmentedControlSelectedTextColor"),
                SelectedBackgroundColor = (Color)ColorResource("PersonalInfoSegmentedControlTintColor")
            };
            cardSegments.SetBinding(VisualElement.IsVisibleProperty, "AllowCardNumberForEnrollment");
            cardSegments.SetValue(Forms9Patch.ManualLayout.BorderColorProperty, ColorResource("PersonalInfoSegmentedControlTintColor"));

            var needsCardSegment = new Forms9Patch.Segment { Text = (string)StringResource("NeedsCardEnrollmentButton") };
            needsCardSegment.SetBinding(Forms9Patch.Segment.IsSelectedProperty, new Binding("HaveCardSegmentSelected", converter: boolInverter));
            cardSegments.Segments.Add(needsCardSegment);

            var hasCardSegment = new Forms9Patch.Segment { Text = (string)StringResource("HasCardEnrollmentButton") };
            cardSegments.Segments.Add(hasCardSegment);
            layout.Children.Add(cardSegments);

            EntryStack.Spacing = 15d;
            EntryStack.Padding = new Thickness(0d, 10d, 0d, 0d);
            EntryStack.SetBinding(BindableLayout.ItemsSourceProperty, "CustomFields");
            BindableLayout.SetItemTemplateSelector(EntryStack, enrollmentFieldTemplateSelector);
            layout.Children.Add(new ScrollView { Content = EntryStack });

            var submitButton = new PopupButton
            {
                Margin = new Thickness(0d, 10d, 0d, 0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Application.Current.Resources["PopupButton"]
            };
            submitButton.SetBinding(Button.TextProperty, "SubmitText");
            submitButton.SetBinding(Button.CommandProperty, "SubmitCommand");
            layout.Children.Add(submitButton);

            var forgotPinLabel = new Label
            {
                Text = (string)StringResource("LoginForgotPinButton"),
                TextColor = (Color)ColorResource("LoginPageForgotPasswordTextColor"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline
            };
            forgotPinLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnroll", converter: boolInverter));
            var forgotPinTap = new TapGestureRecognizer();
            forgotPinTap.SetBinding(TapGestureRecognizer.CommandProperty, "ForgotPinCommand");
            forgotPinLabel.GestureRecognizers.Add(forgotPinTap);
            layout.Children.Add(forgotPinLabel);

            frame.Content = layout;
            Content = frame;
        }

		/// <summary>
		/// Each use of the template builds a new entry with the shared field bindings and no
		/// converter.
		/// </summary>
		private DataTemplate CreateTextEntryTemplate()
		{
			return new DataTemplate(() =>
			{
				var entry = CreateFieldEntry(null);
				// Also set by the implicit style, but a value set directly takes precedence over a
				// style setter.
				entry.SetValue(FloatingPlaceholderElement.TitleTextColorProperty, Color.Black);
				// Capitalises each word, which suits names and other free text.
				entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.CapitalizeWord));
				return entry;
			});
		}

		/// <summary>
		/// Builds a masked entry that gets no automatic capitalisation.
		/// </summary>
		private DataTemplate CreatePasswordEntryTemplate()
		{
			return new DataTemplate(() =>
			{
				var entry = CreateFieldEntry(null);
				entry.SetValue(FloatingPlaceholderEntry.IsPasswordProperty, true);
				entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.CapitalizeNone));
				// Each entry gets its own effect instance, because one effect can't be attached to
				// several elements.
				entry.Effects.Add(new ShowHidePasswordEffect());
				return entry;
			});
		}

		/// <summary>
		/// Builds a numeric entry whose Value passes through the page's card converter.
		/// </summary>
		private DataTemplate CreateCardEntryTemplate()
		{
			return new DataTemplate(() =>
			{
				// The lookup happens when an entry is created, not when the template is built. If
				// the key is missing or isn't an IValueConverter, "as" yields null and Value is
				// bound without conversion.
				var entry = CreateFieldEntry(FindResource("CardEntryConverter") as IValueConverter);
				entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
				return entry;
			});
		}

		/// <summary>
		/// Binds the shared properties against the field item that BindableLayout sets as the
		/// entry's BindingContext. The "." path passes the whole item to EnrollmentFieldProperty. A
		/// null converter leaves Value unconverted.
		/// </summary>
		private FloatingPlaceholderEntry CreateFieldEntry(IValueConverter valueConverter)
		{
			var entry = new FloatingPlaceholderEntry();
			entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value", converter: valueConverter));
			entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, new Binding("Label"));
			entry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
			entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding("."));
			entry.SetBinding(ValidatableElement.ErrorTextProperty, new Binding("ErrorText"));
			entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
			return entry;
		}

		/// <summary>
		/// Looks in the page resources first and then in the application resources. It returns null
		/// if neither has the key or if Application.Current is null.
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

		/// <summary>
		/// Checks each value in order and returns the first element found by name in that value's
		/// own name scope. Non-bindable values and values with no scope are skipped. It returns
		/// null for a null array or when nothing matches. Example: with {page}, the page's scope
		/// holds "PageLightInfo", so the page is returned.
		/// </summary>
		private static object FindReference(object[] values, string name)
		{
			if (values == null)
				return null;
			foreach (var value in values)
			{
				if (value is BindableObject bindable)
				{
					var found = NameScope.GetNameScope(bindable)?.FindByName(name);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike the card template, Value here has no converter. Its length limit comes from the
		/// page's view model, found by name in parentValues.
		/// </summary>
		internal static FloatingPlaceholderEntry CreateCardOrPhoneEntry(object[] parentValues)
		{
			var entry = new FloatingPlaceholderEntry();
			// A fresh scope per entry keeps names inside one generated field from clashing with
			// names in other fields.
			NameScope.SetNameScope(entry, new NameScope());
			entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value"));
			entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, new Binding("Label"));
			entry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
			entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding("."));
			entry.SetBinding(ValidatableElement.ErrorTextProperty, new Binding("ErrorText"));
			entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
			// The path starts at the page, so it follows whichever BindingContext the page
			// currently has rather than the field item.
			entry.SetBinding(FloatingPlaceholderEntry.MaxLengthProperty, new Binding("BindingContext.MaxCardLength", source: FindReference(parentValues, "PageLightInfo")));
			entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
			return entry;
		}

		/// <summary>
		/// Holds the parent chain needed to build a phone entry. Its LoadDataTemplate runs each
		/// time the phone template is instantiated.
		/// </summary>
		private sealed class PhoneTemplateLoader
		{
			/// <summary>
			/// Set in InitializeComponent to {phoneTemplate, resources, page}. It becomes the tail
			/// of the object chain handed to the resource lookup.
			/// </summary>
			internal object[] parentValues;
			internal LightInfoPopupPage root;
			public PhoneTemplateLoader()
			{
			}

			/// <summary>
			/// Builds a phone entry. The only part needing a service provider is the
			/// StaticResourceExtension that resolves PhoneNumberConverter as the Value binding's
			/// converter. That provider exposes the chain [binding, entry, template, resources,
			/// page], so the lookup can search upward through those objects.
			/// </summary>
			internal object LoadDataTemplate()
			{
				StaticResourceExtension converterResource;
				// RegisterSourceInfo only links each object to a place in the page markup for
				// diagnostic tools. Layout and bindings don't depend on it.
				VisualDiagnostics.RegisterSourceInfo(converterResource = new StaticResourceExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 91, 40);
				BindingExtension valueBinding;
				VisualDiagnostics.RegisterSourceInfo(valueBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 91, 40);
				BindingExtension labelBinding;
				VisualDiagnostics.RegisterSourceInfo(labelBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 92, 16);
				BindingExtension isVisibleBinding;
				VisualDiagnostics.RegisterSourceInfo(isVisibleBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 93, 16);
				BindingExtension fieldBinding;
				VisualDiagnostics.RegisterSourceInfo(fieldBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 94, 16);
				BindingExtension errorTextBinding;
				VisualDiagnostics.RegisterSourceInfo(errorTextBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 95, 16);
				BindingExtension isEnabledBinding;
				VisualDiagnostics.RegisterSourceInfo(isEnabledBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 96, 16);
				FloatingPlaceholderEntry entry;
				VisualDiagnostics.RegisterSourceInfo(entry = new FloatingPlaceholderEntry(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 91, 6);
				NameScope nameScope = new NameScope();
				// The empty scope created for this entry is also the scope passed to the value
				// target provider below.
				NameScope.SetNameScope(entry, nameScope);
				converterResource.Key = "PhoneNumberConverter";
				XamlServiceProvider serviceProvider = new XamlServiceProvider();
				int parentCount;
				// Two extra slots are reserved for the object being set and its owner, ahead of
				// the parents.
				object[] objectAndParents = new object[(parentCount = parentValues.Length) + 2];
				// Parents are copied from index 0 into slot 2 onward. For 3 parent values,
				// objectAndParents has length 5 and they land in slots 2 to 4.
				Array.Copy(parentValues, 0, objectAndParents, 2, parentCount);
				// Slot 0 is the object whose property receives the value, and slot 1 is the
				// element that owns it.
				objectAndParents[0] = valueBinding;
				objectAndParents[1] = entry;
				// Names BindingExtension.Converter as the property being filled, found by
				// reflection.
				SimpleValueTargetProvider valueTargetProvider = new SimpleValueTargetProvider(objectAndParents, typeof(BindingExtension).GetRuntimeProperty("Converter"), nameScope);
				serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
				serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
				// Maps the markup's namespace prefixes for the type resolver added to the
				// provider.
				XmlNamespaceResolver namespaceResolver = new XmlNamespaceResolver();
				namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
				namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
				namespaceResolver.Add("mrt", "clr-namespace:Talsafen.Resx");
				namespaceResolver.Add("effects", "clr-namespace:Talsafen.Effects");
				namespaceResolver.Add("pages", "clr-namespace:Rg.Plugins.Popup.Pages;assembly=Rg.Plugins.Popup");
				namespaceResolver.Add("animations", "clr-namespace:Rg.Plugins.Popup.Animations;assembly=Rg.Plugins.Popup");
				namespaceResolver.Add("controls", "clr-namespace:Talsafen.Controls");
				namespaceResolver.Add("selectors", "clr-namespace:Talsafen.DataTemplateSelectors");
				namespaceResolver.Add("converters", "clr-namespace:Talsafen.Converters;assembly=Talsafen");
				namespaceResolver.Add("f9p", "clr-namespace:Forms9Patch;assembly=Forms9Patch");
				serviceProvider.Add(typeof(IXamlTypeResolver), new XamlTypeResolver(namespaceResolver, typeof(PhoneTemplateLoader).GetTypeInfo().Assembly));
				serviceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(91, 40)));
				// The converter must be in place before ProvideValue below, because ProvideValue
				// builds the Binding from the extension's current fields.
				valueBinding.Converter = (IValueConverter)((IMarkupExtension)converterResource).ProvideValue(serviceProvider);
				valueBinding.Path = "Value";
				// BindingExtension needs no services to produce a Binding, so null is passed.
				entry.SetBinding(FloatingPlaceholderEntry.TextProperty, ((IMarkupExtension<BindingBase>)valueBinding).ProvideValue(null));
				labelBinding.Path = "Label";
				entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, ((IMarkupExtension<BindingBase>)labelBinding).ProvideValue(null));
				isVisibleBinding.Path = "IsVisible";
				entry.SetBinding(VisualElement.IsVisibleProperty, ((IMarkupExtension<BindingBase>)isVisibleBinding).ProvideValue(null));
				fieldBinding.Path = ".";
				entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, ((IMarkupExtension<BindingBase>)fieldBinding).ProvideValue(null));
				errorTextBinding.Path = "ErrorText";
				entry.SetBinding(ValidatableElement.ErrorTextProperty, ((IMarkupExtension<BindingBase>)errorTextBinding).ProvideValue(null));
				isEnabledBinding.Path = "IsEnabled";
				entry.SetBinding(VisualElement.IsEnabledProperty, ((IMarkupExtension<BindingBase>)isEnabledBinding).ProvideValue(null));
				// The limit is fixed at 12 characters and does not depend on the item.
				entry.SetValue(FloatingPlaceholderEntry.MaxLengthProperty, 12);
				// The type converter turns the name "Telephone" into the telephone keyboard.
				entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, new KeyboardTypeConverter().ConvertFromInvariantString("Telephone"));
				return entry;
			}
		}

		/// <summary>
		/// Same construction pattern as PhoneTemplateLoader, but the extension being resolved is a
		/// ReferenceExtension. It supplies the page as the source of the MaximumDate binding.
		/// </summary>
		private sealed class DateTemplateLoader
		{
			internal object[] parentValues;
			internal LightInfoPopupPage root;
			public DateTemplateLoader()
			{
			}

			/// <summary>
			/// Builds a date picker bound to the field item. Only MaximumDate is bound to the
			/// page's view model, found through the name "PageLightInfo".
			/// </summary>
			internal object LoadDataTemplate()
			{
				BindingExtension labelBinding;
				VisualDiagnostics.RegisterSourceInfo(labelBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 101, 39);
				BindingExtension dateBinding;
				VisualDiagnostics.RegisterSourceInfo(dateBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 102, 15);
				BindingExtension isVisibleBinding;
				VisualDiagnostics.RegisterSourceInfo(isVisibleBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 103, 15);
				BindingExtension isEnabledBinding;
				VisualDiagnostics.RegisterSourceInfo(isEnabledBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 104, 15);
				BindingExtension fieldBinding;
				VisualDiagnostics.RegisterSourceInfo(fieldBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 105, 15);
				BindingExtension errorTextBinding;
				VisualDiagnostics.RegisterSourceInfo(errorTextBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 106, 15);
				ReferenceExtension pageReference;
				VisualDiagnostics.RegisterSourceInfo(pageReference = new ReferenceExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 109, 15);
				BindingExtension maximumDateBinding;
				VisualDiagnostics.RegisterSourceInfo(maximumDateBinding = new BindingExtension(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 109, 15);
				FloatingTitleDatePicker datePicker;
				VisualDiagnostics.RegisterSourceInfo(datePicker = new FloatingTitleDatePicker(), new Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", UriKind.RelativeOrAbsolute), 101, 6);
				NameScope nameScope = new NameScope();
				NameScope.SetNameScope(datePicker, nameScope);
				labelBinding.Path = "Label";
				datePicker.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, ((IMarkupExtension<BindingBase>)labelBinding).ProvideValue(null));
				dateBinding.Path = "Value";
				// The item's Value binds to Date here, not Text, so the item supplies and receives
				// a date.
				datePicker.SetBinding(FloatingTitleDatePicker.DateProperty, ((IMarkupExtension<BindingBase>)dateBinding).ProvideValue(null));
				isVisibleBinding.Path = "IsVisible";
				datePicker.SetBinding(VisualElement.IsVisibleProperty, ((IMarkupExtension<BindingBase>)isVisibleBinding).ProvideValue(null));
				isEnabledBinding.Path = "IsEnabled";
				datePicker.SetBinding(VisualElement.IsEnabledProperty, ((IMarkupExtension<BindingBase>)isEnabledBinding).ProvideValue(null));
				fieldBinding.Path = ".";
				datePicker.SetBinding(ValidatableElement.EnrollmentFieldProperty, ((IMarkupExtension<BindingBase>)fieldBinding).ProvideValue(null));
				errorTextBinding.Path = "ErrorText";
				datePicker.SetBinding(ValidatableElement.ErrorTextProperty, ((IMarkupExtension<BindingBase>)errorTextBinding).ProvideValue(null));
				datePicker.SetValue(FloatingPlaceholderElement.TitleTextColorProperty, Color.Black);
				// The minimum is a fixed constant, set directly and not bound.
				datePicker.SetValue(FloatingTitleDatePicker.MinimumDateProperty, new DateTime(608732928000000000L));
				// The picker's own new scope has no "PageLightInfo" entry. The name is expected to
				// be found through the parent chain, which ends at the page whose scope
				// InitializeComponent filled.
				pageReference.Name = "PageLightInfo";
				XamlServiceProvider serviceProvider = new XamlServiceProvider();
				int parentCount;
				object[] objectAndParents = new object[(parentCount = parentValues.Length) + 2];
				Array.Copy(parentValues, 0, objectAndParents, 2, parentCount);
				objectAndParents[0] = maximumDateBinding;
				objectAndParents[1] = datePicker;
				// Names BindingExtension.Source as the property being filled, so the reference
				// result becomes the binding source.
				SimpleValueTargetProvider valueTargetProvider = new SimpleValueTargetProvider(objectAndParents, typeof(BindingExtension).GetRuntimeProperty("Source"), nameScope);
				serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
				serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
				XmlNamespaceResolver namespaceResolver = new XmlNamespaceResolver();
				namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
				namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
				namespaceResolver.Add("mrt", "clr-namespace:Talsafen.Resx");
				namespaceResolver.Add("effects", "clr-namespace:Talsafen.Effects");
				namespaceResolver.Add("pages", "clr-namespace:Rg.Plugins.Popup.Pages;assembly=Rg.Plugins.Popup");
				namespaceResolver.Add("animations", "clr-namespace:Rg.Plugins.Popup.Animations;assembly=Rg.Plugins.Popup");
				namespaceResolver.Add("controls", "clr-namespace:Talsafen.Controls");
				namespaceResolver.Add("selectors", "clr-namespace:Talsafen.DataTemplateSelectors");
				namespaceResolver.Add("converters", "clr-namespace:Talsafen.Converters;assembly=Talsafen");
				namespaceResolver.Add("f9p", "clr-namespace:Forms9Patch;assembly=Forms9Patch");
				serviceProvider.Add(typeof(IXamlTypeResolver), new XamlTypeResolver(namespaceResolver, typeof(DateTemplateLoader).GetTypeInfo().Assembly));
				serviceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(109, 15)));
				// The source must be resolved before the path is set and ProvideValue is called,
				// because the Binding copies both when it is created.
				maximumDateBinding.Source = ((IMarkupExtension)pageReference).ProvideValue(serviceProvider);
				// The path is relative to the page, so it reads MaximumDate from the page's
				// current view model.
				maximumDateBinding.Path = "BindingContext.MaximumDate";
				datePicker.SetBinding(FloatingTitleDatePicker.MaximumDateProperty, ((IMarkupExtension<BindingBase>)maximumDateBinding).ProvideValue(null));
				return datePicker;
			}
		}

		/// <summary>
		/// Builds a state picker. TwoWay makes a selection write back into the item's Value, while
		/// the list of choices comes from the page's view model.
		/// </summary>
		DataTemplate CreateStatePickerTemplate () {
			return new DataTemplate (() => {
				var statePicker = new FloatingTitlePicker { StyleId = "StatePicker" };
				statePicker.SetBinding (FloatingTitlePicker.SelectedItemProperty, new Binding ("Value", BindingMode.TwoWay));
				statePicker.SetValue (FloatingPlaceholderElement.TitleTextColorProperty, Color.Black);
				statePicker.SetBinding (FloatingPlaceholderElement.PlaceholderProperty, new Binding ("Label"));
				statePicker.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsVisible"));
				statePicker.SetBinding (ValidatableElement.EnrollmentFieldProperty, new Binding ("."));
				statePicker.SetBinding (ValidatableElement.ErrorTextProperty, new Binding ("ErrorText"));
				statePicker.SetBinding (VisualElement.IsEnabledProperty, new Binding ("IsEnabled"));
				// The source is the page, not the item, so every state picker shares the view
				// model's States list.
				statePicker.SetBinding (FloatingTitlePicker.ItemsSourceProperty, new Binding ("BindingContext.States", source: this));
				// Set as a fixed string, unlike the country picker, which leaves this property
				// unset.
				statePicker.SetValue (FloatingTitlePicker.ItemDisplayBindingProperty, "State");
				return statePicker;
			});
		}

		/// <summary>
		/// Matches the state picker except that its items come from Countries and no display
		/// setting is applied.
		/// </summary>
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

		/// <summary>
		/// Builds an entry with the same bindings as CreateFieldEntry, without a converter, and
		/// shows the email keyboard.
		/// </summary>
		DataTemplate CreateEmailEntryTemplate () {
			return new DataTemplate (() => {
				var emailEntry = new FloatingPlaceholderEntry ();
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

        /// <summary>
        /// Used directly as a DataTemplate factory. Each call returns a new entry capped at 10
        /// characters with character capitalisation, which suits alphanumeric postal codes.
        /// </summary>
        private object CreateZipEntry( )
        {
            FloatingPlaceholderEntry view = new FloatingPlaceholderEntry()
            {
                StyleId = "ZipEntry",
            };
            view.SetBinding( FloatingPlaceholderEntry.TextProperty, new Binding
            {
                Path = "Value"
            });
            view.SetBinding( FloatingPlaceholderElement.PlaceholderProperty, new Binding {
                Path = "Label"
            } );
            view.SetBinding( VisualElement.IsVisibleProperty, new Binding
            {
                Path = "IsVisible"
            } );
            view.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding
            {
                Path = "."
            });
            view.SetBinding( ValidatableElement.ErrorTextProperty, new Binding {
                Path = "ErrorText"
            }  );
            view.SetBinding( VisualElement.IsEnabledProperty, new Binding
            {
                Path = "IsEnabled"
            } );
            // The cap is 10 here, compared with 5 in the numeric variant.
            view.SetValue( FloatingPlaceholderEntry.MaxLengthProperty, 10 );
            view.SetValue( FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Create( KeyboardFlags.CapitalizeCharacter ) );
            return view;
        }

        /// <summary>
        /// Shares the StyleId "ZipEntry" with CreateZipEntry but limits input to 5 characters on a
        /// numeric keyboard.
        /// </summary>
        private object CreateNumericZipEntry( )
        {
            FloatingPlaceholderEntry view = new FloatingPlaceholderEntry()
            {
                StyleId = "ZipEntry",
            };
            view.SetBinding( FloatingPlaceholderEntry.TextProperty, new Binding
            {
                Path = "Value"
            });
            view.SetBinding( FloatingPlaceholderElement.PlaceholderProperty, new Binding {
                Path = "Label"
            } );
            view.SetBinding( VisualElement.IsVisibleProperty, new Binding
            {
                Path = "IsVisible"
            } );
            view.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding
            {
                Path = "."
            });
            view.SetBinding( ValidatableElement.ErrorTextProperty, new Binding {
                Path = "ErrorText"
            }  );
            view.SetBinding( VisualElement.IsEnabledProperty, new Binding
            {
                Path = "IsEnabled"
            } );
            view.SetValue( FloatingPlaceholderEntry.MaxLengthProperty, 5 );
            // The "as" cast yields null if the converter returns anything other than a Keyboard.
            view.SetValue( FloatingPlaceholderEntry.KeyboardProperty, new KeyboardTypeConverter().ConvertFromInvariantString( "Numeric" ) as Keyboard );
            return view;
        }
    }
}
