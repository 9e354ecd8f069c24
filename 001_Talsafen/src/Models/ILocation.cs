/*
 * A location record with address parts, coordinates and distance, all settable. It adds read-only
 * store number and site id, amenity visibility, a nullable CanOpenLocation and a student count.
 */
using Talsafen.Helpers;

namespace Talsafen.Models
{
	public interface ILocation
	{
		string CustomerId {get;set;}
		string Address {get;set;}
		string City {get;set;}
		string State {get;set;}
		double Latitude {get;set;}
		double Longitude {get;set;}
		string Name {get;set;}
		string Phone {get;set;}
		string PostalCode {get;set;}
		double Distance {get;set;}
		string FullAddress {get;set;}
		bool AmenitiesVisible {get;}
		string StoreNumber {get;}
		string SiteId {get;}
		bool? CanOpenLocation {get;}
		int StudentCount {get;}
	}
}
