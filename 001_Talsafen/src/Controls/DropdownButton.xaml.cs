/*
 * Defines a reusable Grid-based control whose look and tap behaviour are driven by seven bindable
 * properties: text, text colour, background colour, border colour, corner radius, an image path
 * and a command. The constructor loads the compiled XAML to build the child views. Each property
 * wrapper reads its value from the bindable store and skips writes equal to the current value.
 * Otherwise it stores the new value and raises a change notification named after the property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Windows.Input;


namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropdownButton : Grid
    {
        
        /// <summary>
        /// Text defaults to TwoWay, so a bound Text flows back to its source when the control
        /// changes it, while every other property here defaults to OneWay.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(DropdownButton), null, BindingMode.TwoWay);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(DropdownButton), Color.Black, BindingMode.OneWay);

        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create("ButtonBackgroundColor", typeof(Color), typeof(DropdownButton), Color.White, BindingMode.OneWay);

        /// <summary>
        /// The image is held as a plain string rather than an ImageSource object, and it defaults
        /// to null.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("ImageSource", typeof(string), typeof(DropdownButton), null, BindingMode.OneWay);

        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create("TappedCommand", typeof(ICommand), typeof(DropdownButton), null, BindingMode.OneWay);

        /// <summary>
        /// The corner radius is a whole number defaulting to 10, and no validation here rejects
        /// negative values.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(DropdownButton), 10, BindingMode.OneWay);

        public static readonly BindableProperty ButtonBorderColorProperty = BindableProperty.Create("ButtonBorderColor", typeof(Color), typeof(DropdownButton), Color.Transparent, BindingMode.OneWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set
            {
                // Ordinal comparison treats strings that differ only in case as different, so "Ok"
                // replacing "OK" still updates, while two nulls count as equal and are skipped.
                if (string.Equals(Text, value, StringComparison.Ordinal))
                    return;

                SetValue(TextProperty, value);
                // With no argument, the caller's name "Text" is used as the notified property
                // name.
                OnPropertyChanged();
            }
        }

        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set
            {
                if (string.Equals(ImageSource, value, StringComparison.Ordinal))
                    return;

                SetValue(ImageSourceProperty, value);
                OnPropertyChanged();
            }
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set
            {
                // Color equality compares the colour components, so an equal colour built
                // separately is still skipped.
                if (TextColor == value)
                    return;

                SetValue(TextColorProperty, value);
                OnPropertyChanged();
            }
        }

        public Color ButtonBackgroundColor
        {
            get => (Color)GetValue(ButtonBackgroundColorProperty);
            set
            {
                if (ButtonBackgroundColor == value)
                    return;

                SetValue(ButtonBackgroundColorProperty, value);
                OnPropertyChanged();
            }
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set
            {
                // object.Equals returns true when both are null or when the command's own Equals
                // matches, so reassigning the same command does nothing.
                if (object.Equals(TappedCommand, value))
                    return;

                SetValue(TappedCommandProperty, value);
                OnPropertyChanged();
            }
        }

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set
            {
                if (CornerRadius == value)
                    return;

                SetValue(CornerRadiusProperty, value);
                OnPropertyChanged();
            }
        }

        public Color ButtonBorderColor
        {
            get => (Color)GetValue(ButtonBorderColorProperty);
            set
            {
                if (ButtonBorderColor == value)
                    return;

                SetValue(ButtonBorderColorProperty, value);
                OnPropertyChanged();
            }
        }

        

        public DropdownButton()
        {
            // Loads the compiled XAML markup and creates the control's child views.
            InitializeComponent();
        }
    }

}
