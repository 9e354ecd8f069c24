/*
 * Event arguments that carry an Android IBinder set by whoever raises the event.
 */
using Android.OS;
using System;

namespace Talsafen.Droid.Events
{
    public class ServiceConnectedEventArgs : EventArgs
    {
        public IBinder Binder { get; set; }
    }
}
