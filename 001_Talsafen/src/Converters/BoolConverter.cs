/*
 * Reads JSON values as bool through the string ToBoolean extension, treating a null token as
 * false. Writes a bool back out as the integer 1 or 0, not as true or false.
 */
using Talsafen.Extensions;
using Newtonsoft.Json;
using System;

namespace Talsafen.Converters
{
    public class BoolConverter : JsonConverter<bool> 
    {
        public override bool ReadJson(JsonReader reader, Type objectType, bool existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
                return false;

            // Numeric text maps by zero or non-zero, so "0" is false and "2.5" is true; any other
            // text except "false" reads as true.
            return reader.Value.ToString().ToBoolean();
        }

        public override void WriteJson(JsonWriter writer, bool value, JsonSerializer serializer)
        {
            writer.WriteValue(value ? 1 : 0);
        }
    }
}
