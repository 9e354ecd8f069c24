/*
 * Maps an image name given in XAML either to itself or to "common_background.png". The second
 * applies when the name appears in the comma-separated BackgroundsDefaultingToCommon setting,
 * which is split once and kept in a static array for later calls.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using P42.Utils;


namespace Talsafen.Resx
{
    [ContentProperty("Source")]
    public class ImagesExtension : IMarkupExtension
    {
        static string[] _backgroundsDefaultingToCommon;
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;
            
            // Split only on first use. If the setting is missing, the list is empty and every
            // Source is returned unchanged.
            if(_backgroundsDefaultingToCommon == null)
                _backgroundsDefaultingToCommon = (Settings.BackgroundsDefaultingToCommon?? "").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            if (_backgroundsDefaultingToCommon.Contains(Source))
                return "common_background.png";

            return Source;

        }
    }
}
