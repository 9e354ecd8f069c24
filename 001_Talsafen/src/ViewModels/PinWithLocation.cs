/*
 * Map pin built from an ILocation. It copies the name and coordinates, formats a two-line address,
 * and adds a phone line when the converted number is twelve characters long. The combined text is
 * written back to the location's FullAddress.
 */
using System;
using Talsafen.Converters;
using Talsafen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Talsafen.ViewModels
{
    public class PinWithLocation : Pin
    {
        private static PhoneNumberConverter _phConverter = new PhoneNumberConverter();

        public PinWithLocation(ILocation location)
        {
            Location = location;

            Label = location.Name;
            Position = new Position(location.Latitude, location.Longitude);
            Type = PinType.SearchResult;
            Address = $"{location.Address}\n{location.City}, {location.State} {location.PostalCode}";
            var phone = _phConverter.Convert(location.Phone, null, null, null).ToString();
            // Only a 12-character result gets its own line; any other length, including empty,
            // leaves the phone out.
            phone = phone.Length == 12 ? $"\n{phone}" : "";
            Location.FullAddress = Address + phone;
        }

        public ILocation Location { get; }
    }
}
