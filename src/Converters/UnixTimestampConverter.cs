using System;
using System.Globalization;
using Newtonsoft.Json;

namespace PriroTia.Common.Converters
{
    /// <summary>
    /// Writes a time as whole seconds since the Unix epoch and reads it back.
    /// </summary>
    public class UnixTimestampConverter : JsonConverter<DateTimeOffset>
    {
        public override void WriteJson(JsonWriter writer, DateTimeOffset value, JsonSerializer serializer)
            => writer.WriteValue(value.ToUnixTimeSeconds());

        public override DateTimeOffset ReadJson(JsonReader reader, Type objectType, DateTimeOffset existingValue, bool hasExistingValue, JsonSerializer serializer)
            => DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
    }
}
