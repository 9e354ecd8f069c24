/*
 * Carries a geolocator position as the payload of a location-updated event.
 */
using Plugin.Geolocator.Abstractions;
using System;

public class LocationUpdatedEventArgs : EventArgs
{
    public Position Location { get; set; }

    public LocationUpdatedEventArgs(Position location)
    {
        Location = location;
    }
}
