using System.Collections.Generic;

namespace Talsafen.Models
{
	/// <summary>
	/// Catalog offers that cost the same points, headed by PointsToAdd.
	/// </summary>
	public class CatalogGroup : List<CatalogOffer>
	{
		public CatalogGroup(List<CatalogOffer> offers) : base(offers) { }

		public string PointsToAdd { get; set; }
	}
}
