/*
 * Pairs an orderliness axis and a morality axis into one immutable value, each axis an
 * AlignmentValue that holds an enum int and a float. Implicit conversions let an enum member, an
 * AlignmentValue, an EnumWrapper or a tuple in either order stand in for an Alignment, and any
 * axis not given is set to Neutral. The nested converter writes both axes as floats in a JSON
 * object and reads them back through the float constructor of AlignmentValue.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;

namespace PriroTia.Common
{
	[Serializable]
	[JsonConverter(typeof(Alignment.Converter))]
	public readonly struct Alignment
	{
		public readonly AlignmentValue<Orderliness> Orderliness;
		public readonly AlignmentValue<Morality> Morality;

		/// <summary>
		/// default(Alignment) and zero-filled arrays skip this constructor, so their axes hold
		/// zeroed AlignmentValues rather than Neutral.
		/// </summary>
		public Alignment() : this(Common.Orderliness.Neutral, Common.Morality.Neutral) { }
		public Alignment(Orderliness orderliness) : this(orderliness, Common.Morality.Neutral) { }
		public Alignment(Morality morality) : this(Common.Orderliness.Neutral, morality) { }

		public Alignment(AlignmentValue<Orderliness> orderliness, AlignmentValue<Morality> morality)
		{
			Orderliness = orderliness;
			Morality = morality;
		}

		/// <summary>
		/// Each axis goes through the implicit conversion to its enum, so only the enum part comes
		/// out and the float is not returned.
		/// </summary>
		public void Deconstruct(out Orderliness orderliness, out Morality morality)
		{
			orderliness = Orderliness;
			morality = Morality;
		}

		/// <summary>
		/// Unlike the Morality overload below, this replaces the orderliness axis instead of adding
		/// to it.
		/// </summary>
		public static Alignment operator +(Alignment alignment, Orderliness orderliness) => new Alignment(orderliness, alignment.Morality);
		/// <summary>
		/// Adding a Morality sums the raw enum integers, so Helpful + Harmful gives Neutral. The
		/// addition is checked and throws on int overflow.
		/// </summary>
		public static Alignment operator +(Alignment alignment, Morality morality) => new Alignment(alignment.Orderliness, (Morality)checked((int)(Morality)alignment.Morality + (int)morality));

		public static implicit operator AlignmentValue<Orderliness>(Alignment alignment) => alignment.Orderliness;
		public static implicit operator AlignmentValue<Morality>(Alignment alignment) => alignment.Morality;

		/// <summary>
		/// Two tuple orders are offered, so either (orderliness, morality) or (morality,
		/// orderliness) can be taken from an Alignment.
		/// </summary>
		public static implicit operator (AlignmentValue<Orderliness>, AlignmentValue<Morality>)(Alignment alignment) => (alignment.Orderliness, alignment.Morality);
		public static implicit operator (AlignmentValue<Morality>, AlignmentValue<Orderliness>)(Alignment alignment) => (alignment.Morality, alignment.Orderliness);

		public static implicit operator Alignment(Orderliness orderliness) => new Alignment(orderliness);
		public static implicit operator Alignment(Morality morality) => new Alignment(morality);
		/// <summary>
		/// Casting to the enum drops any float detail beyond the enum int: a float of 0.507 has
		/// enum int 50, so the new axis has FloatValue 0.5.
		/// </summary>
		public static implicit operator Alignment(AlignmentValue<Orderliness> orderliness) => new Alignment((Orderliness)orderliness);
		public static implicit operator Alignment(AlignmentValue<Morality> morality) => new Alignment((Morality)morality);
		public static implicit operator Alignment(EnumWrapper<Orderliness> orderliness) => new Alignment(orderliness.Value);
		public static implicit operator Alignment(EnumWrapper<Morality> morality) => new Alignment(morality.Value);

		/// <summary>
		/// Unlike the single-axis conversions above, the tuple conversions keep each AlignmentValue
		/// as given, float included.
		/// </summary>
		public static implicit operator Alignment((AlignmentValue<Orderliness> o, AlignmentValue<Morality> m) value) => new Alignment(value.o, value.m);
		public static implicit operator Alignment((AlignmentValue<Morality> m, AlignmentValue<Orderliness> o) value) => new Alignment(value.o, value.m);

		/// <summary>
		/// Converts Alignment? so that a JSON null reads back as no alignment.
		/// </summary>
		private class Converter : JsonConverter<Alignment?>
		{
			public override void WriteJson(JsonWriter writer, Alignment? value, JsonSerializer serializer)
			{
				writer.WriteStartObject();
				writer.WritePropertyName("orderliness");
				serializer.Serialize(writer, value.Value.Orderliness.FloatValue);
				writer.WritePropertyName("morality");
				serializer.Serialize(writer, value.Value.Morality.FloatValue);
				writer.WriteEndObject();
			}

			public override Alignment? ReadJson(JsonReader reader, Type objectType, Alignment? existingValue, bool hasExistingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
					return null;
				// The whole object is loaded, so the keys may come in any order. Once multiplied
				// by 100, a float outside int range makes the AlignmentValue constructor throw
				// OverflowException, and no clamping to -1..1 happens here.
				var obj = JObject.Load(reader);
				// A missing key falls back to Neutral. Present values are read as the floats that
				// were written.
				AlignmentValue<Orderliness> orderliness = obj["orderliness"] is { } o ? o.ToObject<float>(serializer) : Common.Orderliness.Neutral;
				AlignmentValue<Morality> morality = obj["morality"] is { } m ? m.ToObject<float>(serializer) : Common.Morality.Neutral;
				return new Alignment(orderliness, morality);
			}
		}
	}
}
