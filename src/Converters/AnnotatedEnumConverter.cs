/*
 * Maps enum members to JSON strings using a member table built once for each T from its public
 * static fields. Each field is paired with its JsonValue string, or with its own name when it has
 * none. Writing looks the value up in that table. Reading accepts either an integer token or a
 * string compared against the table.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace PriroTia.Common.Converters
{
    /// <summary>
    /// Writes each enum member as the string of its JsonValue attribute, or its name where it has
    /// none, and reads those strings back.
    /// </summary>
    public class AnnotatedEnumConverter<T> : JsonConverter<T> where T : struct, Enum
    {
        [AttributeUsage(AttributeTargets.Field)]
        public class JsonValueAttribute : Attribute
        {
            public string Value { get; }

            public JsonValueAttribute(string value) => Value = value;
        }

        /// <summary>
        /// Entries follow field order. When two members share one number, a lookup by value finds
        /// the first.
        /// </summary>
        private static readonly (T Member, string Json)[] MEMBERS = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => ((T)f.GetValue(null), f.GetCustomAttribute<JsonValueAttribute>()?.Value ?? f.Name)).ToArray();

        /// <summary>
        /// A value that is not a declared member matches no entry, so the default tuple's Json is
        /// null and value.ToString() is written instead.
        /// </summary>
        public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
            => writer.WriteValue(MEMBERS.FirstOrDefault(m => m.Member.Equals(value)).Json ?? value.ToString());

        public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Integer tokens are taken as raw numbers, even ones that no member declares.
            if (reader.TokenType == JsonToken.Integer)
                return (T)Enum.ToObject(typeof(T), reader.Value);

            var text = reader.Value as string;
            // The match is case-sensitive. A token that is not a string leaves text null, which
            // matches no entry, so it reaches the exception.
            foreach (var (member, json) in MEMBERS)
                if (string.Equals(json, text, StringComparison.Ordinal))
                    return member;

            throw new JsonSerializationException($"Unknown {typeof(T).Name} value: \"{text}\"");
        }
    }
}
