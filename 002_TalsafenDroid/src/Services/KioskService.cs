/*
 * Reports that the device is never in kiosk mode, and accepts the kiosk registration, swipe and
 * unregister calls without doing anything.
 */
using Talsafen.Services;
using System;

namespace Talsafen.Droid.Services
{
    public class KioskService : IKioskService
    {
        public bool IsKiosk => false;

        public void RegisterGuidedAccessDidChangeNotification(Action guidedAccessChanged)
        {
        }
        public void RegisterUniMagNotifications(Action<string> receivedData)
        {
        }
        public void StartSwipe()
        {
        }
        public void UnregisterGuidedAccessDidChangeObserver()
        {
        }
        public void UnregisterUniMagObservers()
        {
        }
    }
}
