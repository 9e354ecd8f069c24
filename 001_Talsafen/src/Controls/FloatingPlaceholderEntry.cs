/*
 * Wraps a KBEntry in the floating-title layout and binds its text, placeholder, colors, keyboard,
 * password mode, length limit and return key to this control's properties. Text is two-way: it is
 * bound down to the entry and pushed back up from TextChanged. Each change of Text tells the base
 * whether a value is present, which shows or hides the title. Completing the entry calls
 * TransferFocus.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Text field with a floating title. Text is two-way; on return the focus moves to NextFocus
    /// and ReturnCommand runs.
    /// </summary>
    public class FloatingPlaceholderEntry : FloatingPlaceholderElement
    {
        /// <summary>
        /// Any non-empty string counts as a value, so even one space shows the title; null and
        /// empty hide it.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(FloatingPlaceholderEntry), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((FloatingPlaceholderEntry)b).ValueChanged(!string.IsNullOrEmpty((string)n)));
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(FloatingPlaceholderEntry), Keyboard.Default);
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(FloatingPlaceholderEntry), false);
        /// <summary>
        /// int.MaxValue by default, so no length limit applies unless one is set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(FloatingPlaceholderEntry), int.MaxValue);
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(FloatingPlaceholderEntry), ReturnType.Default);
        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(FloatingPlaceholderEntry));

        public FloatingPlaceholderEntry()
        {
            // The user's text goes up only when it differs from Text, so a value that a converter
            // reformats (Text set again while it is being set) settles instead of echoing back.
            Bind(EntryField, Entry.TextProperty, nameof(Text));
            EntryField.TextChanged += (s, e) => { if (Text != e.NewTextValue) Text = e.NewTextValue; };
            Bind(EntryField, Entry.PlaceholderProperty, nameof(Placeholder));
            Bind(EntryField, Entry.PlaceholderColorProperty, nameof(PlaceholderColor));
            Bind(EntryField, Entry.TextColorProperty, nameof(TextColor));
            Bind(EntryField, InputView.KeyboardProperty, nameof(Keyboard));
            Bind(EntryField, Entry.IsPasswordProperty, nameof(IsPassword));
            Bind(EntryField, InputView.MaxLengthProperty, nameof(MaxLength));
            Bind(EntryField, Entry.ReturnTypeProperty, nameof(ReturnType));
            Bind(EntryField, Entry.ReturnCommandProperty, nameof(ReturnCommand));
            // Completed fires on the return key; the focus transfer runs beside the bound
            // ReturnCommand, which the entry executes itself.
            EntryField.Completed += (s, e) => TransferFocus();
            Compose(EntryField);
        }

        /// <summary>
        /// Initialized before the constructor body runs, so the bindings there reach this instance.
        /// </summary>
        public KBEntry EntryField { get; } = new KBEntry();

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
    }
}
