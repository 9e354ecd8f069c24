using Xamarin.Forms;

namespace Talsafen.Models
{
	/// <summary>
	/// Points spent (getredeem).
	/// </summary>
	public class Redemption : Transaction
	{
		public override string PointsLabel => "-" + Points;
		public override Color PointsColor => Color.Red;
	}
}
