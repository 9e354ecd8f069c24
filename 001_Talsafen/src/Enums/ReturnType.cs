namespace Talsafen.Enums
{
	/// <summary>
	/// Status of a featured-promotion reply; Nominal means a promotion is there.
	/// </summary>
	public enum ReturnType
	{
		Nominal = 0,
		NotFound = 1,
		Error = 4
	}
}
