/*
 * Detects the soft keyboard showing or hiding by watching layout passes of the current activity's
 * content view. Each change is broadcast through MessagingCenter as "KeyboardToggled", with the
 * keyboard height in Forms units. StartNotifying attaches a single reused listener to the view
 * tree observer, and StopNotifying detaches it. The keyboard counts as shown when the part of the
 * root view below the visible frame is taller than 15% of the root view's height.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Talsafen.Droid.Helpers;
using Talsafen.Events;
using Talsafen.Services;
using System;
using Xamarin.Forms;

namespace Talsafen.Droid.Services
{
    public class KeyboardNotificationProvider : IKeyboardNotificationProvider
    {
        KeyboardListener _keyboardListener;

        public void StartNotifying()
        {
            // The listener is created once and reused, so StopNotifying removes the same instance
            // that StartNotifying added. Its content view is captured from the activity that is
            // current on the first start.
            _keyboardListener = _keyboardListener ?? new KeyboardListener();
            CurrentViewTreeObserver.AddOnGlobalLayoutListener(_keyboardListener);
        }

        public void StopNotifying()
        {
            CurrentViewTreeObserver.RemoveOnGlobalLayoutListener(_keyboardListener);
        }

        /// <summary>
        /// Looked up on each access, so start and stop act on whichever activity is current at the
        /// time.
        /// </summary>
        static ViewTreeObserver CurrentViewTreeObserver
        {
            get
            {
                var view = Xamarin.Essentials.Platform.CurrentActivity.FindViewById(Android.Resource.Id.Content);

                return view.ViewTreeObserver;
            }
        }

        /// <summary>
        /// Gives the class a fixed Java class name for the Android runtime.
        /// </summary>
        [Register("com.calrivio.template.KeyboardListneer")]
        public class KeyboardListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            const float KeyboardDisplayedToHiddenRatio = 0.15f;
            Android.Views.View _contentView;
            /// <summary>
            /// Starts at -1, so the first layout pass is not skipped as unchanged.
            /// </summary>
            int _prevVisibleBottom = -1;

            public KeyboardListener()
            {
                _contentView = Xamarin.Essentials.Platform.CurrentActivity.FindViewById(Android.Resource.Id.Content);
            }

            /// <summary>
            /// Used by the Android runtime when it wraps an existing Java instance; _contentView
            /// stays null there, so OnGlobalLayout returns early.
            /// </summary>
            public KeyboardListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public void OnGlobalLayout()
            {
                if (_contentView == null)
                {
                    return;
                }

                Android.Graphics.Rect r = new Android.Graphics.Rect();

                _contentView.GetWindowVisibleDisplayFrame(r);

                // A layout that leaves the visible bottom unchanged sends nothing, which avoids
                // repeated messages for the same state.
                if (_prevVisibleBottom == r.Bottom)
                {
                    return;
                }
                _prevVisibleBottom = r.Bottom;

                var screenHeight = _contentView.RootView.Height;
                var hiddenHeight = screenHeight - _prevVisibleBottom;

                double size = 0;

                // Example: with a root height of 2000 px and a visible bottom of 1200, the hidden
                // height is 800, which exceeds 300, so at density 2.75 the size is ceil(290.9) =
                // 291. A hidden strip of 100 px stays under the threshold and is reported as size
                // 0, meaning hidden.
                if (hiddenHeight > screenHeight * KeyboardDisplayedToHiddenRatio)
                {
                    size = Math.Ceiling(hiddenHeight.ToFormsScreenValue());
                }

                // Subscribers must use the object sender type and the same message name to receive
                // this.
                MessagingCenter.Send<object, KeyboardToggledEventArgs>(
                    this,
                    "KeyboardToggled",
                    new KeyboardToggledEventArgs(size > 0, size));
            }
        }
    }
}
