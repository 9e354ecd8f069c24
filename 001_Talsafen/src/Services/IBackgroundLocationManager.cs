/*
 * Declares starting and stopping location updates, a LocationUpdated event, and a method that
 * receives a Geolocator Position.
 */
using System;
using Plugin.Geolocator.Abstractions;
using Talsafen.Events;

namespace Talsafen.Services
{

	public interface IBackgroundLocationManager
	{
		event EventHandler<LocationUpdatedEventArgs> LocationUpdated;
		void StartLocationUpdates();
		void StopLocationUpdates();
		void LocationUpdateReceived(Position position);
	}
}
