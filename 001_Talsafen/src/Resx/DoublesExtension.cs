/*
 * Supplies a number from the Settings resource table to XAML. The key in Text is looked up,
 * trimmed and parsed as a double. It uses its own lazily built ResourceManager over the same base
 * name as Settings, loaded from the assembly that holds ColorsExtension.
 */
namespace Talsafen.Resx {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Reflection;
	using System.Resources;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[ContentProperty("Text")]
	public class DoublesExtension : IMarkupExtension {
		/// <summary>
		/// Set on iOS and Android only. Otherwise it is null, and lookups fall back to the current
		/// UI culture.
		/// </summary>
		readonly CultureInfo ci;
		const string ResourceId = "Talsafen.Resx.Settings";
		static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(ColorsExtension).GetTypeInfo().Assembly));

		public string Text { get; set; }

		public DoublesExtension() {
			if (Device.RuntimePlatform == Device.iOS ||
				 Device.RuntimePlatform == Device.Android) {
				ci = CultureInfo.CurrentCulture;
			}
		}

		public object ProvideValue(IServiceProvider serviceProvider) {
			if (Text == null) {
				return string.Empty;
			}

			// Trimming lets stray spaces around a stored number still parse.
			String v = ResMgr.Value.GetString(Text, ci)?.Trim();
			if (v == null) {
				throw new ArgumentException(
					$"Key '{Text}' was not found in resources '{ResourceId}' for culture '{ci?.Name}'.", "Settings");
			}

			double d;
			// Stored values are read with a decimal point, whatever the device's culture.
			if (!Double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
				// Text that isn't a number gives the target property null rather than throwing.
				return null;
			}

			return d;
		}
	}
}
