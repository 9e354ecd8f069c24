namespace Talsafen.Resx {
	using System;
	using System.Globalization;
	using System.Reflection;
	using System.Resources;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	/// <summary>
	/// The XAML content (or Text attribute) names a key in the Strings table.
	/// </summary>
	[ContentProperty("Text")]
	public class StringsExtension : IMarkupExtension {
		readonly CultureInfo ci;
		const string ResourceId = "Talsafen.Resx.Strings";
		static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(StringsExtension).GetTypeInfo().Assembly));

		public string Text { get; set; }

		public StringsExtension() {
			if (Device.RuntimePlatform == Device.iOS ||
				 Device.RuntimePlatform == Device.Android) {
				ci = CultureInfo.CurrentCulture;
			}
		}

		public object ProvideValue(IServiceProvider serviceProvider) {
			if (Text == null) {
				return string.Empty;
			}

			String v = ResMgr.Value.GetString(Text, ci);
			// A missing key fails loudly at page load instead of showing an empty text.
			if (v == null) {
				throw new ArgumentException(
					$"Key '{Text}' was not found in resources '{ResourceId}' for culture '{ci?.Name}'.", "Text");
			}

			return v;
		}
	}
}
