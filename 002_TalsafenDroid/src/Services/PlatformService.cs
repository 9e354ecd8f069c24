/*
 * Reports zero safe-area insets on Android, and whether the user allows notifications for this
 * app, using a NotificationManagerCompat obtained once from the application context when the
 * service is created.
 */
using Android.App;
using Talsafen.Services;
using AndroidX.Core.App;
using Xamarin.Forms;

namespace Talsafen.Droid.Services
{
    public class PlatformService : IPlatformService
    {
        Thickness _safeArea = new Thickness(0, 0, 0, 0);
        NotificationManagerCompat _notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);

        public Thickness SafeAreaInsets => _safeArea;

        public bool IsNotificationEnabled()
        {
            return _notificationManager.AreNotificationsEnabled();
        }
    }
}
