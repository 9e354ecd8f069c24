/*
 * Event data carrying the single geolocator Position of a location update.
 */
using Plugin.Geolocator.Abstractions;
using System;

namespace Talsafen.Events
{
    public class LocationUpdatedEventArgs : EventArgs
    {
        public Position Location { get; set; }

        public LocationUpdatedEventArgs(Position location) => Location = location;
    }
}
