using System.Linq;

namespace Talsafen.Converters
{
    // ############################################################
    public static class ConverterUtils
    {
        // ######################################################
        public static string DigitsOnly(object value, int maxN = 0) 
            => (value is string s) ? (maxN <= 0) ? new string(s.Where(c => char.IsDigit(c)).ToArray()) : new string(s.Where(c => char.IsDigit(c)).Take(maxN).ToArray()) : "";
        // ######################################################
    } // End of the ConverterUtils class
    // ############################################################
}
