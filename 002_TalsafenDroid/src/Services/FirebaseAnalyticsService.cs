/*
 * Sends analytics events, user properties and screen views to Firebase Analytics. The two shorter
 * LogEvent overloads pass their input to the dictionary overload, which copies the parameters into
 * an Android Bundle of strings. Each call fetches the Firebase instance for the application
 * context.
 */
using Android.OS;
using Firebase.Analytics;
using Talsafen.Services;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Talsafen.Droid.Services
{
    public class FirebaseAnalyticsService : IAnalyticsService
    {
        public void LogEvent(string eventId)
        {
            // Passing null logs the event with no parameter bundle.
            LogEvent(eventId, null);
        }

        public void LogEvent(string eventId, string paramName, string value)
        {
            // Wraps the single name-value pair in a one-entry dictionary, for example { "item":
            // "42" }.
            LogEvent(eventId, new Dictionary<string, string> { { paramName, value } });
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            var instance = FirebaseAnalytics.GetInstance(Platform.AppContext);

            if (parameters == null)
            {
                instance.LogEvent(eventId, null);
                return;
            }

            var data = new Bundle();
            foreach (var param in parameters)
            {
                // Every value is stored with PutString, so all parameters reach Firebase as
                // strings.
                data.PutString(param.Key, param.Value);
            }

            instance.LogEvent(eventId, data);
        }

        public void SetUserProperty(string propertyName, string value)
        {
            var instance = FirebaseAnalytics.GetInstance(Platform.AppContext);
            instance.SetUserProperty(propertyName, value);
        }

        public void TrackScreen(string screenName, string screenClass = null)
        {
            var instance = FirebaseAnalytics.GetInstance(Platform.AppContext);

            // The screen view is attributed to whichever activity is current at the time of the
            // call.
            instance.SetCurrentScreen(Platform.CurrentActivity, screenName, screenClass);
        }
    }
}
