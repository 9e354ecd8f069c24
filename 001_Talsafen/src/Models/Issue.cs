using Xamarin.Forms;

namespace Talsafen.Models
{
	/// <summary>
	/// Points earned (getissues).
	/// </summary>
	public class Issue : Transaction
	{
		public override string PointsLabel => "+" + Points;
		public override Color PointsColor => Color.Green;
	}
}
