/*
 * Serializes game path strings lowercased, keyed to a fixed set of preferred platform names given
 * by the nested enum.
 */
using Newtonsoft.Json;

namespace PriroTia.Common.Converters
{
    internal class GamePathConverter : EnumFormattedStringConverter<GamePathConverter.PreferredPaths>
    {
        /// <summary>
        /// Lowercases invariantly, so "N64" is written as "n64".
        /// </summary>
        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
            => writer.WriteValue(value?.ToLowerInvariant());

        internal enum PreferredPaths
        {
            GB,
            GBA,
            GCN,
            GEN,
            GG,
            IOT,
            N64,
            NES,
            Other,
            PC,
            PS1,
            PS2,
            SNES,
            Wii,
            WiiU
        }
    }
}
