/*
 * Converts colors to and from six-digit hex strings for JSON, and exposes TryParse so other code
 * can parse the same form. Alpha is never written, and it is always read back as fully opaque.
 */
using System;
using System.Drawing;
using System.Globalization;
using Newtonsoft.Json;

namespace PriroTia.Common.Converters
{
    /// <summary>
    /// Writes a color as "#RRGGBB" and reads it back.
    /// </summary>
    public class HexColorConverter : JsonConverter<Color>
    {
        public override void WriteJson(JsonWriter writer, Color value, JsonSerializer serializer)
            => writer.WriteValue($"#{value.R:X2}{value.G:X2}{value.B:X2}");

        public override Color ReadJson(JsonReader reader, Type objectType, Color existingValue, bool hasExistingValue, JsonSerializer serializer)
            => TryParse(reader.Value as string, out var color) ? color : throw new JsonSerializationException("Unknown color code.");

        /// <summary>
        /// Takes "#RRGGBB", the '#' optional; null or anything else gives false.
        /// </summary>
        public static bool TryParse(string hex, out Color color)
        {
            var digits = hex?.TrimStart('#');
            // The length check rejects three-digit shorthand and eight-digit forms. For example,
            // "#1A2B3C" gives digits "1A2B3C" and rgb 0x1A2B3C. TrimStart removes every leading
            // '#', not only one.
            if (digits?.Length == 6 && int.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var rgb))
            {
                // Color.FromArgb(int) takes the top byte as alpha, which is zero here, so alpha is
                // then set to 0xFF.
                color = Color.FromArgb(0xFF, Color.FromArgb(rgb));
                return true;
            }
            color = default;
            return false;
        }
    }
}
