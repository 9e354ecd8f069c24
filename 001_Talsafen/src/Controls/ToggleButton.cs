/*
 * A click inverts IsToggled, and the property's change handler then recolours the button and
 * raises Toggled with the new value. A value set through a binding recolours the button and raises
 * Toggled in the same way as a click.
 */
using System;
using Talsafen.Extensions;
using Talsafen.Resx;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Button that flips IsToggled on each click (Command still runs) and raises Toggled on
    /// every change, coloured by the ToggleButtonOn/Off colours.
    /// </summary>
    public class ToggleButton : Button
    {
        /// <summary>
        /// The handler runs only when the value actually changes, so setting true twice raises
        /// Toggled once.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(ToggleButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ToggleButton)b).OnToggled((bool)n));

        public event EventHandler<ToggledEventArgs> Toggled;

        public ToggleButton()
        {
            Clicked += (s, e) => IsToggled = !IsToggled;
            // Sets the colours for the default false state, since the change handler does not run
            // for a default value.
            UpdateColors();
        }

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }

        void OnToggled(bool value)
        {
            UpdateColors();
            Toggled?.Invoke(this, new ToggledEventArgs(value));
        }

        void UpdateColors()
        {
            BackgroundColor = (IsToggled ? Colors.ToggleButtonOnBackgroundColor : Colors.ToggleButtonOffBackgroundColor).ToColor();
            TextColor = (IsToggled ? Colors.ToggleButtonOnTextColor : Colors.ToggleButtonOffTextColor).ToColor();
        }
    }
}
