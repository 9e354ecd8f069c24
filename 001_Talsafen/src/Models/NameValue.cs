namespace Talsafen.Models
{
	/// <summary>
	/// One named field of a server call.
	/// </summary>
	public class NameValue
	{
		public NameValue() { }

		public NameValue(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; set; }
		public string Value { get; set; }

		public override string ToString() => Name + "=" + Value;
	}
}
