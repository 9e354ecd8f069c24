/*
 * Json.NET converter for DateTime that parses token text leniently. A null token, or text that
 * DateTime.TryParse rejects, becomes DateTime.MinValue instead of throwing. TryParse is called
 * without a format provider, so it uses the current culture.
 */
using System;

using Xamarin.Forms;

using Newtonsoft.Json;

namespace Talsafen.Converters
{
    // ############################################################
    public class DateTimeConverter: JsonConverter<DateTime>
    {
        // ######################################################
        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
            => (reader.Value is null) ? DateTime.MinValue : DateTime.TryParse(reader.Value.ToString(), out DateTime date) ? date : DateTime.MinValue;

        /// <summary>
        /// The value is passed to the writer as a DateTime, so the serializer's date settings
        /// decide its output format.
        /// </summary>
        public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer) => writer.WriteValue(value);
        // ######################################################
    } // End of the DateTimeConverter class
    // ############################################################
}
