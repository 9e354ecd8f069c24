using System;

namespace Talsafen.Api
{
	/// <summary>
	/// Call result wrapper. Succeeded depends only on Exception, so a new instance counts as
	/// succeeded even while Data is still default.
	/// </summary>
	public class ResponceObj<T>
	{
		public T Data { get; set; }
		public Exception Exception { get; set; }
		public bool Succeeded => Exception == null;

		public ResponceObj() { }
	}
}
