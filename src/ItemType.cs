using System;
using System.Globalization;
using Newtonsoft.Json;
using PriroTia.Common.Converters;
using PriroTia.Common.Interfaces;

namespace PriroTia.Common
{
    /// <summary>
    /// A type of menu item that a pack lists in its "menuTypes" entry. Meta holds whatever else
    /// the type needs to say about its values.
    /// </summary>
    [Serializable]
    public class ItemType : IItemType
    {
        [JsonProperty(PropertyName = "id")]
        public uint? ID { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "safeName")]
        public string SafeName { get; set; }
        [JsonProperty(PropertyName = "type")]
        public Subtype Type { get; set; }
        [JsonProperty(PropertyName = "meta")]
        public string Meta { get; set; }

        /// <summary>
        /// How a value of the type is written: a whole number, or a "#RRGGBB" color.
        /// </summary>
        public enum Subtype : byte
        {
            Number,
            HexColor
        }

        /// <summary>
        /// A color gives its RGB value as one number.
        /// </summary>
        public bool TryParse(object value, out long result)
        {
            if (Type == Subtype.HexColor)
            {
                var success = HexColorConverter.TryParse(value as string, out var color);
                result = success ? color.ToArgb() & 0xFFFFFF : 0;
                return success;
            }
            return long.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }
    }
}
