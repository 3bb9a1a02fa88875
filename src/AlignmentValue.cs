/*
 * Holds one alignment axis both as an int-backed enum and as a float, where the enum int is the
 * float times 100. A value built from an enum gets its float by division. A value built from a
 * float keeps that float exactly and truncates the product for the enum, so the two parts can
 * differ. Equality and most ordering use the float, but ordering against a bare enum member uses
 * the enum int.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace PriroTia.Common
{
	[Serializable]
	public readonly struct AlignmentValue<TValue> where TValue : unmanaged, Enum
	{
		/// <summary>
		/// Scale between the two forms: enum int 25 matches float 0.25, and float -1 matches enum
		/// int -100.
		/// </summary>
		private const float CONVERSION_FACTOR = 100f;

		/// <summary>
		/// The where clause cannot require an int underlying type, so this check runs on first use
		/// of each closed type and fails it with a type initialization error. The (int)(object)
		/// unboxing casts below depend on it.
		/// </summary>
		static AlignmentValue()
		{
			if (Enum.GetUnderlyingType(typeof(TValue)) != typeof(int))
				throw new Exception("This struct can only be used with enums with an underlying type of int.");
		}

		public EnumWrapper<TValue> EnumValue { get; }
		public float FloatValue { get; }

		public AlignmentValue(TValue value)
		{
			EnumValue = value;
			// Unboxing the boxed enum as int works because its underlying type is int: an enum int
			// of 40 gives FloatValue 0.4.
			FloatValue = (int)(object)value / CONVERSION_FACTOR;
		}

		public AlignmentValue(EnumWrapper<TValue> value)
		{
			EnumValue = value;
			FloatValue = (int)(object)value.Value / CONVERSION_FACTOR;
		}

		public AlignmentValue(float floatValue)
		{
			// The product is truncated toward zero in a checked cast, so 0.509 gives 50 and -0.019
			// gives -1, while NaN or a product beyond int range throws OverflowException.
			var enumValue = checked((int)(floatValue * CONVERSION_FACTOR));
			// Reinterprets the int bits as the enum, which the static check allows; the result
			// need not be a named member.
			EnumValue = Unsafe.As<int, TValue>(ref enumValue);
			FloatValue = floatValue;
		}

		/// <summary>
		/// Shows the member name when EnumEx.GetName returns one, otherwise the float in
		/// fixed-point format.
		/// </summary>
		public override string ToString() => EnumEx.GetName((TValue)EnumValue) ?? FloatValue.ToString("F");

		/// <summary>
		/// Equality and ordering between two values, or a value and a float, compare the floats;
		/// ordering against an enum member compares the enum ints.
		/// </summary>
		public static bool operator ==(AlignmentValue<TValue> v1, AlignmentValue<TValue> v2) => v1.FloatValue == v2.FloatValue;
		public static bool operator !=(AlignmentValue<TValue> v1, AlignmentValue<TValue> v2) => v1.FloatValue != v2.FloatValue;
		public static bool operator ==(float v1, AlignmentValue<TValue> v2) => v1 == v2.FloatValue;
		public static bool operator !=(float v1, AlignmentValue<TValue> v2) => v1 != v2.FloatValue;
		public static bool operator ==(AlignmentValue<TValue> v1, float v2) => v1.FloatValue == v2;
		public static bool operator !=(AlignmentValue<TValue> v1, float v2) => v1.FloatValue != v2;

		public static bool operator >(AlignmentValue<TValue> v1, AlignmentValue<TValue> v2) => v1.FloatValue > v2.FloatValue;
		public static bool operator <(AlignmentValue<TValue> v1, AlignmentValue<TValue> v2) => v1.FloatValue < v2.FloatValue;
		/// <summary>
		/// These compare the truncated enum int, not the float: a value built from 0.509 has enum
		/// int 50, so it is not greater than a member whose int is 50, though its float is above
		/// 0.5.
		/// </summary>
		public static bool operator >(TValue v1, AlignmentValue<TValue> v2) => (int)(object)v1 > (int)(object)(TValue)v2.EnumValue;
		public static bool operator <(TValue v1, AlignmentValue<TValue> v2) => (int)(object)v1 < (int)(object)(TValue)v2.EnumValue;
		public static bool operator >(AlignmentValue<TValue> v1, TValue v2) => (int)(object)(TValue)v1.EnumValue > (int)(object)v2;
		public static bool operator <(AlignmentValue<TValue> v1, TValue v2) => (int)(object)(TValue)v1.EnumValue < (int)(object)v2;
		public static bool operator >(float v1, AlignmentValue<TValue> v2) => v1 > v2.FloatValue;
		public static bool operator <(float v1, AlignmentValue<TValue> v2) => v1 < v2.FloatValue;
		public static bool operator >(AlignmentValue<TValue> v1, float v2) => v1.FloatValue > v2;
		public static bool operator <(AlignmentValue<TValue> v1, float v2) => v1.FloatValue < v2;

		public static bool operator >=(AlignmentValue<TValue> v1, AlignmentValue<TValue> v2) => v1.FloatValue >= v2.FloatValue;
		public static bool operator <=(AlignmentValue<TValue> v1, AlignmentValue<TValue> v2) => v1.FloatValue <= v2.FloatValue;
		public static bool operator >=(TValue v1, AlignmentValue<TValue> v2) => (int)(object)v1 >= (int)(object)(TValue)v2.EnumValue;
		public static bool operator <=(TValue v1, AlignmentValue<TValue> v2) => (int)(object)v1 <= (int)(object)(TValue)v2.EnumValue;
		public static bool operator >=(AlignmentValue<TValue> v1, TValue v2) => (int)(object)(TValue)v1.EnumValue >= (int)(object)v2;
		public static bool operator <=(AlignmentValue<TValue> v1, TValue v2) => (int)(object)(TValue)v1.EnumValue <= (int)(object)v2;
		public static bool operator >=(float v1, AlignmentValue<TValue> v2) => v1 >= v2.FloatValue;
		public static bool operator <=(float v1, AlignmentValue<TValue> v2) => v1 <= v2.FloatValue;
		public static bool operator >=(AlignmentValue<TValue> v1, float v2) => v1.FloatValue >= v2;
		public static bool operator <=(AlignmentValue<TValue> v1, float v2) => v1.FloatValue <= v2;

		public static implicit operator AlignmentValue<TValue>(TValue value) => new AlignmentValue<TValue>(value);
		public static implicit operator AlignmentValue<TValue>(EnumWrapper<TValue> value) => new AlignmentValue<TValue>(value);
		/// <summary>
		/// This is implicit but still checked, so assigning a float whose product with 100 leaves
		/// int range throws here.
		/// </summary>
		public static implicit operator AlignmentValue<TValue>(float value) => new AlignmentValue<TValue>(value);

		public static implicit operator TValue(AlignmentValue<TValue> value) => (TValue)value.EnumValue;
		public static implicit operator EnumWrapper<TValue>(AlignmentValue<TValue> value) => value.EnumValue;
		public static implicit operator float(AlignmentValue<TValue> value) => value.FloatValue;

		public override int GetHashCode() => EnumValue.GetHashCode();

		private class Converter : JsonConverter<AlignmentValue<TValue>>
		{
			public override void WriteJson(JsonWriter writer, AlignmentValue<TValue> value, JsonSerializer serializer)
			{
				writer.WriteValue(value.FloatValue);
			}

			/// <summary>
			/// Converts the token value with Convert.ToSingle, which turns a JSON null into 0. It
			/// then passes the float through IntegerEx.Clamp with bounds -1 and 1 and builds the
			/// result with the implicit float conversion.
			/// </summary>
			public override AlignmentValue<TValue> ReadJson(JsonReader reader, Type objectType, AlignmentValue<TValue> existingValue, bool hasExistingValue, JsonSerializer serializer)
				=> IntegerEx.Clamp(Convert.ToSingle(reader.Value), -1f, 1f);
		}
	}
}
