/*
 * Describes an offer as the UI consumes it. It covers identity and vendor, dates, images,
 * locations and distance, alcohol and tobacco flags, clip state, tracking status and layout sizes.
 * Several pairs give a typed value next to a string, such as EndDate and ExpirationDate, or
 * Locations and NumberOfLocations.
 */
using FFImageLoading.Forms;
using Talsafen.Models;
using Talsafen.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Talsafen
{
	public interface IOffer
	{
		string Id { get; set; }
		string ExternalId {get; set;}
		string VendorName { get; set; }
		string Description { get; }
		string Subtitle { get; }
		DateTime DisplayDate { get; }
		bool Enabled { get; set; }
		DateTime EndDate { get; set; }
		string ExpirationDate { get; }
		string ImageUrl { get; set; }
		string ImageUrl2 { get; }
		int Locations { get; }
		string NumberOfLocations { get; }
		double ShortestDistance { get; set; }
		DateTime StartDate { get; set; }
		string TriggerId { get; }
		string OfferUrl { get; }
		bool AlcoholOffer { get; }
		bool TobaccoOffer { get; }
		int? Priority { get; }
		bool MustClip { get; }
		bool Clipped {get; set;}
		string AdditionalDetails {get; set;}
		string ClipButtonText {get;}
		double ImageSize {get;}
		bool ShortestDistanceVisible { get; }
		bool LocationsButtonVisible { get; }
		/// <summary>
		/// Uses OffersService.TrackingFlag, declared inside OffersService rather than in this
		/// namespace.
		/// </summary>
		OffersService.TrackingFlag TrackingStatus { get; set; }
		bool ExpandArrowVisible { get; }
		bool IsSpecialTobaccoOffer { get; }
		double CellWidth { get; } 
		double ImageHeight { get; } 
		double CellHeight { get; }
		int NLines { get; }
		/// <summary>
		/// Typed on FFImageLoading's image error event args; ImageLoadError is a settable string
		/// beside it.
		/// </summary>
		Command<CachedImageEvents.ErrorEventArgs> ErrorCommand { get; }
		string ImageLoadError {get; set;}
		List<ILocation> OfferLocations {get; set;}
	}
}
