/*
 * A duration in seconds, held as one double, on which ordering, equality and hashing are all
 * defined. A nested converter writes and reads it as a bare JSON number. Minutes are derived by
 * dividing by 60. Adding a span to a DateTimeOffset shifts the time by the span's seconds.
 */
using System;
using Newtonsoft.Json;

namespace PriroTia.Common
{
    /// <summary>
    /// A time span in seconds, written to JSON as a plain number of seconds.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(Converter))]
    public readonly struct SITimeSpan : IComparable<SITimeSpan>, IEquatable<SITimeSpan>
    {
        public static readonly SITimeSpan Zero = new SITimeSpan(0d);

        public double TotalSeconds { get; }
        public double TotalMinutes => TotalSeconds / 60d;

        public SITimeSpan(double seconds) => TotalSeconds = seconds;

        /// <summary>
        /// For example, FromMinutes(1.5) gives 90 seconds, and TotalMinutes reads that back as 1.5.
        /// </summary>
        public static SITimeSpan FromMinutes(double minutes) => new SITimeSpan(minutes * 60d);

        public int CompareTo(SITimeSpan other) => TotalSeconds.CompareTo(other.TotalSeconds);
        /// <summary>
        /// Equals uses double.Equals, under which NaN equals NaN. The == operator below uses
        /// numeric comparison, under which it does not.
        /// </summary>
        public bool Equals(SITimeSpan other) => TotalSeconds.Equals(other.TotalSeconds);
        public override bool Equals(object obj) => obj is SITimeSpan other && Equals(other);
        public override int GetHashCode() => TotalSeconds.GetHashCode();

        /// <summary>
        /// Lets a plain number stand for a span in seconds, as in Duration = 30 in the tests.
        /// </summary>
        public static implicit operator SITimeSpan(double seconds) => new SITimeSpan(seconds);

        public static bool operator ==(SITimeSpan t1, SITimeSpan t2) => t1.TotalSeconds == t2.TotalSeconds;
        public static bool operator !=(SITimeSpan t1, SITimeSpan t2) => t1.TotalSeconds != t2.TotalSeconds;
        public static bool operator <(SITimeSpan t1, SITimeSpan t2) => t1.TotalSeconds < t2.TotalSeconds;
        public static bool operator >(SITimeSpan t1, SITimeSpan t2) => t1.TotalSeconds > t2.TotalSeconds;
        public static bool operator <=(SITimeSpan t1, SITimeSpan t2) => t1.TotalSeconds <= t2.TotalSeconds;
        public static bool operator >=(SITimeSpan t1, SITimeSpan t2) => t1.TotalSeconds >= t2.TotalSeconds;

        /// <summary>
        /// Lets a span be added directly to a point in time as an offset in seconds.
        /// </summary>
        public static DateTimeOffset operator +(DateTimeOffset time, SITimeSpan span) => time.AddSeconds(span.TotalSeconds);

        /// <summary>
        /// Also serves SITimeSpan? fields, so a JSON null reads as null.
        /// </summary>
        private class Converter : JsonConverter
        {
            /// <summary>
            /// Lists the nullable form as well, so that nullable fields of this type go through the
            /// same converter.
            /// </summary>
            public override bool CanConvert(Type objectType) => objectType == typeof(SITimeSpan) || objectType == typeof(SITimeSpan?);

            /// <summary>
            /// Written as a double, so 3 seconds appears as 3.0 in JSON, as the tests' "[1.5,3.0]"
            /// shows.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                => writer.WriteValue(((SITimeSpan)value).TotalSeconds);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                => reader.TokenType == JsonToken.Null ? null : new SITimeSpan(Convert.ToDouble(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
