/*
 * Represents an inclusive range over any comparable value type, with tuple and single-value
 * conversions and JSON support. The constructor rejects a Minimum greater than Maximum, so every
 * range built through it, including by the implicit conversions, is ordered. The converter writes
 * a range as a two-element JSON array. It reads back that array, a bare integer meaning a
 * one-value range, or null. It unwraps Nullable, so both the plain and nullable range types are
 * handled.
 */
using System;
using Newtonsoft.Json;

namespace PriroTia.Common
{
    [JsonConverter(typeof(NonNumericRangeConverter))]
    public readonly struct NonNumericRange<TValue> where TValue : struct, IComparable<TValue>
    {
        public readonly TValue Minimum;
        public readonly TValue Maximum;

        public NonNumericRange(TValue minimum, TValue maximum)
        {
            // Equal bounds are allowed: (3, 3) is a one-value range, while (5, 2) throws.
            if (minimum.CompareTo(maximum) > 0)
                throw new ArgumentException($"The {nameof(minimum)} value cannot be greater than the {nameof(maximum)} value.");

            Minimum = minimum;
            Maximum = maximum;
        }

        public void Deconstruct(out TValue minimum, out TValue maximum)
        {
            minimum = Minimum;
            maximum = Maximum;
        }

        /// <summary>
        /// Out-of-range input returns the nearest bound. With range (2, 5), Clamp(1) gives 2,
        /// Clamp(7) gives 5 and Clamp(3) gives 3.
        /// </summary>
        public TValue Clamp(TValue value)
        {
            if (value.CompareTo(Minimum) < 0)
                return Minimum;

            return value.CompareTo(Maximum) > 0 ? Maximum : value;
        }

        public static implicit operator (TValue minimum, TValue maximum)(NonNumericRange<TValue> quantityRange) =>
            (quantityRange.Minimum, quantityRange.Maximum);

        public static implicit operator NonNumericRange<TValue>((TValue minimum, TValue maximum) value) =>
            new NonNumericRange<TValue>(value.minimum, value.maximum);

        /// <summary>
        /// A single value becomes a range whose Minimum and Maximum both equal it.
        /// </summary>
        public static implicit operator NonNumericRange<TValue>(TValue value) =>
            new NonNumericRange<TValue>(value, value);
    }

    internal class NonNumericRangeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only constructed generics qualify. For Nullable<X> this recurses on X, so the
            // nullable range type is accepted alongside the plain one.
            if (!objectType.IsConstructedGenericType)
                return false;

            return objectType.GetGenericTypeDefinition() == typeof(Nullable<>) ? CanConvert(objectType.GetGenericArguments()[0]) :
                objectType.GetGenericTypeDefinition() == typeof(NonNumericRange<>);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
            {
                writer.WriteStartArray();
                // Each bound goes through the serializer, so any converter for TValue applies; the
                // output looks like [min, max].
                serializer.Serialize(writer, value.GetField("Minimum"));
                serializer.Serialize(writer, value.GetField("Maximum"));
                writer.WriteEndArray();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Values are read as TValue through the serializer, into the range type under any
            // Nullable.
            var rangeType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            var valueType = rangeType.GetGenericArguments()[0];
            switch (reader.TokenType)
            {
                case JsonToken.StartArray:
                    try
                    {
                        // Reads the two array elements in order.
                        reader.Read();
                        var minimum = serializer.Deserialize(reader, valueType);

                        reader.Read();
                        var maximum = serializer.Deserialize(reader, valueType);

                        // Built by reflection on the unwrapped type, so the constructor and its
                        // ordering check run. The finally steps onto the closing array token,
                        // leaving the reader on the last token of this value even if reading
                        // throws.
                        return Activator.CreateInstance(rangeType, minimum, maximum);
                    }
                    finally { reader.Read(); }

                case JsonToken.Integer:
                    // A bare integer is a range holding that one value, as the implicit conversion
                    // from TValue gives.
                    var value = serializer.Deserialize(reader, valueType);
                    return Activator.CreateInstance(rangeType, value, value);

                case JsonToken.Null:
                    return null;
            }

            // Any other token, such as a string, float or object, is rejected.
            throw new JsonSerializationException();
        }
    }
}
