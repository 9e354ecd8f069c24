/*
 * Implements the shared safe-area interface for Android by reporting fixed zero insets.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Talsafen.Services;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace Talsafen.Droid.Services
{
    public class SafeAreaService : ISafeAreaService
    {
        public Thickness SafeAreaInsets => _safeArea;

        /// <summary>
        /// Never reassigned after this initializer, so every edge reads zero.
        /// </summary>
        Thickness _safeArea = new Thickness(0, 0, 0, 0);

        public SafeAreaService()
        {
        }
    }
}
