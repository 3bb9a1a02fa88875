/*
 * Defines an inclusive range over INumber types, with clamping, tuple conversions and a JSON
 * converter. Its constructors take either two bounds or a single maximum, as the conversions below
 * call them. The converter writes [min, max]. It reads that array, a bare integer or null, and
 * substitutes 1 where a value is absent.
 */
using System;
using System.Numerics;
using Newtonsoft.Json;

namespace PriroTia.Common
{
    [JsonConverter(typeof(NumericRangeConverter))]
    public readonly partial struct NumericRange<TValue> where TValue : struct, IComparable<TValue>, INumber<TValue>
    {
        public readonly TValue Minimum;
        public readonly TValue Maximum;

        public void Deconstruct(out TValue minimum, out TValue maximum)
        {
            minimum = Minimum;
            maximum = Maximum;
        }

        /// <summary>
        /// With range (0, 10), Clamp(-4) gives 0, Clamp(12) gives 10 and Clamp(5) gives 5.
        /// </summary>
        public TValue Clamp(TValue value)
        {
            if (value.CompareTo(Minimum) < 0)
                return Minimum;

            return value.CompareTo(Maximum) > 0 ? Maximum : value;
        }

        public static implicit operator (TValue minimum, TValue maximum)(NumericRange<TValue> quantityRange) =>
            (quantityRange.Minimum, quantityRange.Maximum);

        public static implicit operator NumericRange<TValue>((TValue minimum, TValue maximum) value) =>
            new NumericRange<TValue>(value.minimum, value.maximum);

        /// <summary>
        /// Unlike NonNumericRange, a single value goes to the one-argument constructor as the
        /// maximum instead of being used for both bounds.
        /// </summary>
        public static implicit operator NumericRange<TValue>(TValue maximum) =>
            new NumericRange<TValue>(maximum);
    }

    internal class NumericRangeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (!objectType.IsConstructedGenericType)
                return false;

            return objectType.GetGenericTypeDefinition() == typeof(Nullable<>) ? CanConvert(objectType.GetGenericArguments()[0]) :
                objectType.GetGenericTypeDefinition() == typeof(NumericRange<>);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
            {
                writer.WriteStartArray();
                // Bounds are written directly as primitive values, without the serializer, giving
                // [min, max].
                writer.WriteValue(value.GetField("Minimum"));
                writer.WriteValue(value.GetField("Maximum"));
                writer.WriteEndArray();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The range is created as the type under any Nullable.
            var rangeType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            switch (reader.TokenType)
            {
                case JsonToken.StartArray:
                    try
                    {
                        reader.Read();
                        // A null element becomes a boxed int 1. Other values are passed exactly as
                        // the reader produced them, and Activator selects the constructor by these
                        // argument types.
                        var minimum = reader.Value ?? 1;

                        reader.Read();
                        var maximum = reader.Value ?? 1;

                        // As in NonNumericRangeConverter, the finally steps onto the closing array
                        // token after the two elements.
                        return Activator.CreateInstance(rangeType, minimum, maximum);
                    }
                    finally { reader.Read(); }

                case JsonToken.Integer:
                    // A bare integer becomes the second argument, with a byte 1 passed as the
                    // first.
                    return Activator.CreateInstance(rangeType, (byte)0x01, reader.Value);

                case JsonToken.Null:
                    return null;
            }

            // Any other token type throws.
            throw new JsonSerializationException();
        }
    }
}
