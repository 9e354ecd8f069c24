/*
 * Handles Firebase Cloud Messaging messages and token refreshes. Each incoming message is posted
 * as a local notification, and tapping it opens MainActivity with the message data as intent
 * extras. Known data keys are copied onto a deep-link service, with flags that mark which target
 * to open. A new token is written to the user service resolved from the Prism container and
 * flagged for update when it differs from the stored one.
 */
using Android.App;
using Android.Content;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;
using Talsafen.Services;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using System.Collections.Generic;

namespace Talsafen.Droid.Services
{
    /// <summary>
    /// Not exported, so other apps cannot start it. It is filtered to the Firebase messaging
    /// action.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        private IDeepLinkService _deepLinkService;
        protected INavigationService NavigationService { get; }

        public MyFirebaseMessagingService()
        {
            _deepLinkService = new DeepLinkService(NavigationService);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);
            // The body is read null-conditionally because a data-only message carries no
            // notification payload.
            Log.Debug(TAG, "Message: " + message.GetNotification()?.Body);
            base.OnMessageReceived(message);
            // The notification is posted even for a data-only message, in which case its title and
            // text are null.
            SendNotification(message.GetNotification(), message.Data);

            if (message is not null && message.Data is not null)
            {
                // Each key is checked on its own, so one message can set several targets. The
                // offer, club and promo keys also raise their navigate flags, while deeplink only
                // stores its value.
                if (message.Data.ContainsKey("deeplink"))
                {
                    _deepLinkService.DeepLink = message.Data["deeplink"];
                }

                if (message.Data.ContainsKey("offer_id"))
                {
                    _deepLinkService.OfferId = message.Data["offer_id"];
                    _deepLinkService.ShouldNavigateToOffer = true;
                }
                
                if (message.Data.ContainsKey("club_id"))
                {
                    _deepLinkService.ClubId = message.Data["club_id"];
                    _deepLinkService.ShouldNavigateToClub = true;
                }
                
                if (message.Data.ContainsKey("promo_code"))
                {
                    _deepLinkService.PromoCode = message.Data["promo_code"];
                    _deepLinkService.ShouldNavigateToPromo = true;
                }
            }
        }

        public override void OnNewToken(string token)
        {
            Log.Debug(TAG, $"Firebase token: {token}");
            base.OnNewToken(token);

            // If the application or its container is not available, the null-conditionals yield
            // null and the method returns without storing the token.
            var currentUserService = PrismApplicationBase.Current?.Container?.Resolve<IUserService>();
            if (string.IsNullOrWhiteSpace(token) || currentUserService is null)
            {
                return;
            }

            var currentToken = currentUserService.FirebaseToken;
            // Only a changed token sets the update flag.
            if (currentToken != token)
            {
                currentUserService.ShouldUpdateFirebaseToken = true;
                currentUserService.FirebaseToken = token;
            }
        }

        void SendNotification(RemoteMessage.Notification notification, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop closes any activities above an existing MainActivity in the task.
            intent.AddFlags(ActivityFlags.ClearTop);

            // Every data pair becomes a string extra under the same key, so MainActivity can read
            // what the message carried.
            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // Android 12 and later require pending intents to declare mutability. The request code
            // is fixed, so UpdateCurrent puts this message's extras into the existing pending intent.
            var pendingIntent = PendingIntent.GetActivity(this, MainActivity.NOTIFICATION_ID, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            // Auto-cancel dismisses the notification once it is tapped.
            var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                                                            .SetSmallIcon(Resource.Mipmap.ic_launcher_round)
                                                            .SetContentTitle(notification?.Title)
                                                            .SetContentText(notification?.Body)
                                                            .SetAutoCancel(true)
                                                            .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManagerCompat.From(this);
            // The id is fixed, so each new message replaces the previous notification instead of
            // adding another one.
            notificationManager.Notify(MainActivity.NOTIFICATION_ID, notificationBuilder.Build());
        }
    }
}
