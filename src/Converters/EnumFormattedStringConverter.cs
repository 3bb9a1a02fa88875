using System;
using System.Linq;
using Newtonsoft.Json;

namespace PriroTia.Common.Converters
{
    /// <summary>
    /// A string that is read back in the spelling of the member of T it matches, ignoring case, so
    /// "snes" reads as "SNES". A string that matches no member is read as it is.
    /// </summary>
    public class EnumFormattedStringConverter<T> : JsonConverter<string> where T : struct, Enum
    {
        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) => writer.WriteValue(value);

        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var value = reader.Value?.ToString();
            return Enum.GetNames<T>().FirstOrDefault(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase)) ?? value;
        }
    }
}
