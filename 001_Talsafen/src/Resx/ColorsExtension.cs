/*
 * Turns a key written in XAML into a Xamarin.Forms Color. ProvideValue looks the key up in the
 * Colors resource table and passes the stored hex string to FromHex, which splits it into red,
 * green, blue and alpha values between 0 and 1. The ResourceManager is built once and shared by
 * all instances. The culture is captured per instance when it is constructed.
 */
namespace Talsafen.Resx {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Reflection;
	using System.Resources;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	/// <summary>
	/// Lets the resource key be given as the markup's content, without naming Text.
	/// </summary>
	[ContentProperty("Text")]
	public class ColorsExtension : IMarkupExtension {
		/// <summary>
		/// Set only on iOS and Android. Elsewhere it stays null, and GetString then uses the
		/// current UI culture.
		/// </summary>
		readonly CultureInfo ci;
		const string ResourceId = "Talsafen.Resx.Colors";
		/// <summary>
		/// Built on the first ProvideValue call, not when the type loads, and then reused by every
		/// instance.
		/// </summary>
		static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(ColorsExtension).GetTypeInfo().Assembly));

		public string Text { get; set; }

		public ColorsExtension() {
			if (Device.RuntimePlatform == Device.iOS ||
				 Device.RuntimePlatform == Device.Android) {
				ci = CultureInfo.CurrentCulture;
			}
		}

		public object ProvideValue(IServiceProvider serviceProvider) {
			// An absent key yields an empty string, not a Color.
			if (Text == null) {
				return string.Empty;
			}

			String v = ResMgr.Value.GetString(Text, ci);
			// A missing key fails loudly instead of producing a default colour. The message shows
			// an empty culture name when ci is null.
			if (v == null) {
				throw new ArgumentException(
					$"Key '{Text}' was not found in resources '{ResourceId}' for culture '{ci?.Name}'.", "Color");
			}

			return FromHex(v);
		}

		public static Color FromHex(string color) {
			String hex = color.Trim();
			// Any value not starting with '#' becomes transparent rather than an error.
			if (hex[0] != '#') {
				return Color.Transparent;
			}

			float red = 0f;
			float green = 0f;
			float blue = 0f;
			float alpha = 0f;

			hex = hex.Substring(1, hex.Length - 1);
			switch (hex.Length) {
				// Each digit times 17 repeats it. For "#F80", F gives 255, 8 gives 136 and 0 gives
				// 0, and each is then divided by 255.
				case 3: red = (Int32.Parse(hex.Substring(0, 1), NumberStyles.AllowHexSpecifier) * 17) / 255f; green = (Int32.Parse(hex.Substring(1, 1), NumberStyles.AllowHexSpecifier) * 17) / 255f; blue = (Int32.Parse(hex.Substring(2, 1), NumberStyles.AllowHexSpecifier) * 17) / 255f; alpha = 1f; break;
				case 6: red = (Int32.Parse(hex.Substring(0, 2), NumberStyles.AllowHexSpecifier)) / 255f; green = (Int32.Parse(hex.Substring(2, 2), NumberStyles.AllowHexSpecifier)) / 255f; blue = (Int32.Parse(hex.Substring(4, 2), NumberStyles.AllowHexSpecifier)) / 255f; alpha = 1f; break;
				// Eight digits are read as AARRGGBB, alpha first. "#80FF0000" gives alpha 128/255
				// ≈ 0.5 and red 1.
				case 8: alpha = (Int32.Parse(hex.Substring(0, 2), NumberStyles.AllowHexSpecifier)) / 255f; red = (Int32.Parse(hex.Substring(2, 2), NumberStyles.AllowHexSpecifier)) / 255f; green = (Int32.Parse(hex.Substring(4, 2), NumberStyles.AllowHexSpecifier)) / 255f; blue = (Int32.Parse(hex.Substring(6, 2), NumberStyles.AllowHexSpecifier)) / 255f; break;
				// Any other length throws. A non-hex digit makes Int32.Parse throw instead.
				default: throw new ArgumentException("color is in wrong format: " + color);
			}
			return Color.FromRgba(red, green, blue, alpha);
		}
	}
}
