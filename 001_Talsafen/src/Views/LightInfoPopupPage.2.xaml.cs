using Talsafen.Controls;
using Talsafen.Converters;
using Talsafen.DataTemplateSelectors;
using Talsafen.Resx;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace Talsafen.Views
{
    public partial class LightInfoPopupPage : PopupPage
    {
        private LightInfoPopupPage PageLightInfo;
        private StackLayout EntryStack;

        private static object ColorResource(string key)
        {
            return ((IMarkupExtension)new ColorsExtension { Text = key }).ProvideValue(null);
        }

        private static object StringResource(string key)
        {
            return ((IMarkupExtension)new StringsExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Builds the popup in code. Shared styles and templates go in before the visual tree,
        /// because the segmented control and field list bind to them; CustomFields picks one of
        /// eleven templates.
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

            var entryTemplate = new DataTemplate();
            ((IDataTemplate)entryTemplate).LoadTemplate = new u { parentValues = new object[] { entryTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("EntryTemplate", entryTemplate);

            var passwordTemplate = new DataTemplate();
            ((IDataTemplate)passwordTemplate).LoadTemplate = new w { parentValues = new object[] { passwordTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("PasswordTemplate", passwordTemplate);

            var cardNumberTemplate = new DataTemplate();
            ((IDataTemplate)cardNumberTemplate).LoadTemplate = new z { parentValues = new object[] { cardNumberTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("CardNumberTemplate", cardNumberTemplate);

            var cardOrPhoneTemplate = new DataTemplate();
            ((IDataTemplate)cardOrPhoneTemplate).LoadTemplate = new aa { parentValues = new object[] { cardOrPhoneTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("CardOrPhoneTemplate", cardOrPhoneTemplate);

            var phoneTemplate = new DataTemplate();
            ((IDataTemplate)phoneTemplate).LoadTemplate = new ab { parentValues = new object[] { phoneTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("PhoneTemplate", phoneTemplate);

            var dateTemplate = new DataTemplate();
            ((IDataTemplate)dateTemplate).LoadTemplate = new ad { parentValues = new object[] { dateTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("DateTemplate", dateTemplate);

            var stateTemplate = new DataTemplate();
            ((IDataTemplate)stateTemplate).LoadTemplate = new ae { parentValues = new object[] { stateTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("StateTemplate", stateTemplate);

            var countryTemplate = new DataTemplate();
            ((IDataTemplate)countryTemplate).LoadTemplate = new af { parentValues = new object[] { countryTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("CountryTemplate", countryTemplate);

            var emailTemplate = new DataTemplate();
            ((IDataTemplate)emailTemplate).LoadTemplate = new ag { parentValues = new object[] { emailTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("EmailTemplate", emailTemplate);

            var zipProvidenceTemplate = new DataTemplate();
            ((IDataTemplate)zipProvidenceTemplate).LoadTemplate = new ah { parentValues = new object[] { zipProvidenceTemplate, resources, this }, root = this }.LoadDataTemplate;
            resources.Add("ZipProvidenceTemplate", zipProvidenceTemplate);

            var zipTemplate = new DataTemplate();
            ((IDataTemplate)zipTemplate).LoadTemplate = new ai { parentValues = new object[] { zipTemplate, resources, this }, root = this }.LoadDataTemplate;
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
    }
}
