/*
 * Result codes: Ok is zero, and NoGps and NoGpsPermissions follow as one and two.
 */
namespace Talsafen.Helpers
{
	public enum ResponseStatus
	{
		Ok = 0,
		NoGps,
		NoGpsPermissions,
	}
}
