/*
 * Adds a show/hide toggle icon at the end of a password field. On a FloatingPlaceholderEntry, the
 * effect adds itself to the inner EntryField. When the effect's control is an EditText, it draws
 * the icon and installs a touch listener. Tapping the icon switches between masked and plain text
 * and swaps the icon to match.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Talsafen.Controls;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using AView = Android.Views.View;

[assembly: ExportEffect(typeof(Talsafen.Droid.Effects.ShowHidePasswordEffect), "ShowHidePasswordEffect")]
namespace Talsafen.Droid.Effects
{
    public class ShowHidePasswordEffect : PlatformEffect
    {
        /// <summary>
        /// Set only on the FloatingPlaceholderEntry path; the touch listener receives whatever
        /// value it holds at that point.
        /// </summary>
        FloatingPlaceholderEntry _entry;

        protected override void OnAttached()
        {
            if (Element is FloatingPlaceholderEntry floatingPlaceholder)
            {
                _entry = floatingPlaceholder;
                floatingPlaceholder.EntryField.Effects.Add(this);
            }
            else if (Control is EditText editText)
            {
                // Start with the assumption that the password is currently hidden,
                // so we'll need to display the "show" button
                var icon = editText.Context.GetDrawable(Resource.Drawable.visibility_off);
                // The icon takes the field's current text color, and SrcIn applies that color to
                // the icon's shape.
                icon.SetTint(editText.CurrentTextColor);
                icon.SetTintMode(PorterDuff.Mode.SrcIn);
                // Uses the relative end slot, which is the right side in left-to-right layouts;
                // the other slots are cleared.
                editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, icon, null);

                // Replaces any touch listener already set on the EditText.
                editText.SetOnTouchListener(new OnDrawableTouchListener(_entry));
            }
        }

        protected override void OnDetached()
        {
        }
    }

    /// <summary>
    /// Turns a tap on the field's end icon into a toggle between masked and plain text.
    /// </summary>
    public class OnDrawableTouchListener : Java.Lang.Object, AView.IOnTouchListener
    {
        readonly FloatingPlaceholderEntry _entry;

        public OnDrawableTouchListener(FloatingPlaceholderEntry entry)
        {
            _entry = entry;
        }

        /// <summary>
        /// Returns true only for a finger lifting inside the icon area, which consumes that touch.
        /// Every other touch returns false, so the EditText still handles it, for example by moving
        /// the cursor or taking focus.
        /// </summary>
        public bool OnTouch(AView view, Android.Views.MotionEvent motionEvent)
        {
            if (view is EditText editText)
            {
                if (motionEvent.Action == Android.Views.MotionEventActions.Up)
                {
                    // X and Width are the field's own pixels; the hit area is the icon width back
                    // from its right edge. E.g. a 600 px wide field with a 48 px icon accepts X >= 552.
                    if (motionEvent.GetX() >= editText.Width - editText.GetCompoundDrawables()[2].Bounds.Width())
                    {
                        Drawable icon;

                        // Toggle show/hide
                        if (editText.TransformationMethod is null)
                        {
                            // A null transformation means the text is currently plain, so it is
                            // masked again and the icon for the hidden state is restored.
                            editText.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
                            icon = editText.Context.GetDrawable(Resource.Drawable.visibility_off);
                        }
                        else
                        {
                            // Clearing the transformation shows the text in plain form.
                            editText.TransformationMethod = null;
                            icon = editText.Context.GetDrawable(Resource.Drawable.visibility);
                        }

                        // The new drawable is tinted the same way as the initial icon, so both
                        // states look consistent.
                        icon.SetTint(editText.CurrentTextColor);
                        icon.SetTintMode(PorterDuff.Mode.SrcIn);
                        editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, icon, null);

                        return true;
                    }
                }
            }

            return false;
        }
    }
}
