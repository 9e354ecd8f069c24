/*
 * Json.NET converter that turns an image path in JSON into a URL. Blank values and values ending
 * in "/" become "". Values starting with "http" pass through unchanged, and all other values get
 * the media host prefix.
 */
using System;

using Xamarin.Forms;

using Newtonsoft.Json;

namespace Talsafen.Converters
{
    // ############################################################
    public class ImageUrlConverter : JsonConverter<string>
    {
        // ######################################################
        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A token that isn't a string, such as a number or null, falls back to the property's
            // existing value.
            string url = reader.Value as string ?? existingValue;
            return string.IsNullOrWhiteSpace(url) || url.EndsWith("/", StringComparison.CurrentCultureIgnoreCase) ?
                "" :
                url.StartsWith("http", StringComparison.CurrentCultureIgnoreCase) ? url : "https://media.example/" + url;
        }

        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) => writer.WriteValue(value);
        // ######################################################
    } // End of the ImageUrlConverter class
    // ############################################################
}
