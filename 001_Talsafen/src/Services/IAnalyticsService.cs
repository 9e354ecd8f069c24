/*
 * Declares analytics logging: an event alone, with one parameter, or with a dictionary of
 * parameters. It also sets user properties and tracks screens, with an optional screen class.
 */
using System.Collections.Generic;

namespace Talsafen.Services
{
  public interface IAnalyticsService {
    void LogEvent(string eventId);
    void LogEvent(string eventId, string paramName, string value);
    void LogEvent(string eventId, IDictionary<string, string> parameters);
    void SetUserProperty(string propertyName, string value);
    void TrackScreen(string screenName, string screenClass = null);
  }
}
