using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Talsafen.Controls;
using Talsafen.DataTemplateSelectors;
using Talsafen.Models;
using Talsafen.ViewModels;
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
        /// Resolves a cell's control by its StyleId in the name scope of the most recently built
        /// popup; thisPopupPage is null until a PopupKbPage has been constructed.
        /// </summary>
        public static T FindByName<T>(Forms9Patch.Cell<T> _cell) where T : BindableObject
        {
            return thisPopupPage.FindByName<T>(_cell.StyleId);
        }



        /// <summary>
        /// Overwritten by each new instance, so static lookups always target the last popup
        /// created.
        /// </summary>
        public static PopupKbPage thisPopupPage = null;

        private StackLayout StackLayoutMain;
        private StackLayout EntryStack;

        public PopupKbPage()
        {
            InitializeComponent();


            
            StackLayoutMain.BackgroundColor = Resx.AppResources.PopupBackgroundColor;

            Entries.VisibleEntriesUpdated += delegate {
                for (int i = 0; i < 3; i++)
                {
                    if (IsVisible == true)
                        break;

                    // Blocks the calling thread up to 1.5 seconds (3 × 500 ms), stopping early
                    // once the page is visible.
                    System.Threading.Thread.Sleep(500);
                }
            };
        }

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

            var entryTemplate = new DataTemplate(LoadEntryTemplate);
            var passwordTemplate = new DataTemplate(LoadPasswordTemplate);
            var cardNumberTemplate = new DataTemplate(LoadCardNumberTemplate);
            var numericTemplate = new DataTemplate(LoadNumericTemplate);
            var cardOrPhoneTemplate = new DataTemplate(LoadCardOrPhoneTemplate);
            var phoneTemplate = new DataTemplate(LoadPhoneTemplate);
            var dateTemplate = new DataTemplate(LoadDateTemplate);
            var stateTemplate = new DataTemplate(LoadStateTemplate);
            var countryTemplate = new DataTemplate(LoadCountryTemplate);
            var emailTemplate = new DataTemplate(LoadEmailTemplate);
            var zipProvidenceTemplate = new DataTemplate(LoadZipProvidenceTemplate);
            var zipTemplate = new DataTemplate(LoadZipTemplate);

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

            SetBinding(BackgroundClickedCommandProperty, "Args.BackgroundClickedCommand");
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
            BindableLayout.SetItemTemplate(radioButtonStack, new DataTemplate(LoadRadioButtonTemplate));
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

        private static object FindResource(string key)
        {
            // Throws KeyNotFoundException if the application resources lack the key.
            return Application.Current.Resources[key];
        }

        private static object ResxColor(string name)
        {
            return ((IMarkupExtension)new Resx.ColorsExtension { Text = name }).ProvideValue(null);
        }



    }
}
