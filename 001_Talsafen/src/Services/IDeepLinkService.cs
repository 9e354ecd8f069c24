/*
 * Holds the parts of a deep link (the raw string, its Uri, and offer, club and promo identifiers)
 * beside three navigation flags, with SetDeepLinkNavPath as its only operation.
 */
using System;
using Talsafen.Models;
using Talsafen.Services;

namespace Talsafen.Services
{
	public interface IDeepLinkService
	{
		string DeepLink { get; set; }
		string OfferId { get; set; }
		string ClubId { get; set; }
		string PromoCode { get; set; }
		bool ShouldNavigateToOffer { get;set; }
		bool ShouldNavigateToPromo { get; set; }
		bool ShouldNavigateToClub { get; set; }
		Uri DeepLinkUri { get; set; }

		void SetDeepLinkNavPath();
	}
}
