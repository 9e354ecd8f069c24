/*
 * Reports whether the app runs as a kiosk, and pairs registration for guided-access changes and
 * for UniMag notifications with a matching unregister call for each. StartSwipe is a separate call
 * with no callback.
 */
using System;
using Prism.AppModel;

namespace Talsafen.Services
{
    public interface IKioskService
    {
        bool IsKiosk { get;}
        
        // Register for GuidedAccessDidChangeNotification
        void RegisterGuidedAccessDidChangeNotification( Action guidedAccessChanged);

        // UnRegister for GuidedAccessDidChangeNotification
        void UnregisterGuidedAccessDidChangeObserver();
        /// <summary>
        /// receivedData is an Action&lt;string&gt;, so each callback hands the caller one string.
        /// </summary>
        void RegisterUniMagNotifications(Action<string> receivedData);

        void UnregisterUniMagObservers();

        void StartSwipe();
    }
}
