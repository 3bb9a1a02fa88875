using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common.Converters
{
    /// <summary>
    /// Names a second JSON key for a member: where the JSON lacks the primary key, the fallback
    /// key's value is read in its place. The class needs Converter as its JSON converter for this
    /// to take effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class FallbackJsonNameAttribute : Attribute
    {
        public string Primary { get; }
        public string Fallback { get; }

        public FallbackJsonNameAttribute(string primary, string fallback)
        {
            Primary = primary;
            Fallback = fallback;
        }

        /// <summary>
        /// Copies each fallback key to its missing primary key, then reads the object as usual.
        /// Writing is left to the usual contract.
        /// </summary>
        public class Converter : JsonConverter
        {
            /// <summary>
            /// Set while the object itself is read, so that read does not come back here.
            /// </summary>
            [ThreadStatic]
            private static bool _reading;

            public override bool CanRead => !_reading;
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => true;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return null;

                var json = JObject.Load(reader);
                foreach (var member in objectType.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                    foreach (var name in member.GetCustomAttributes<FallbackJsonNameAttribute>())
                        if (json[name.Primary] is null && json[name.Fallback] is { } value)
                            json[name.Primary] = value;

                _reading = true;
                try { return json.ToObject(objectType, serializer); }
                finally { _reading = false; }
            }
        }
    }
}
