namespace Talsafen.Models
{
	/// <summary>
	/// A map area given by its four edges, in degrees.
	/// </summary>
	public class BoundingBox
	{
		public double NorthernLatitude { get; set; }
		public double SouthernLatitude { get; set; }
		public double WesternLongitude { get; set; }
		public double EasternLongitude { get; set; }

		public bool Contains(double latitude, double longitude) =>
			latitude <= NorthernLatitude && latitude >= SouthernLatitude
			&& longitude >= WesternLongitude && longitude <= EasternLongitude;
	}
}
