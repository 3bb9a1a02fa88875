/*
 * Declares the interface for the details of where a request came from, with a converter that picks
 * the concrete class from the JSON "type" string. Reading loads the whole object into a JObject,
 * maps the discriminator to one of eight classes and builds that class with the same serializer.
 * Writing hands the object straight back to the serializer.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common
{
    /// <summary>
    /// Where an effect request came from; Type names the class, as the JSON "type" does.
    /// </summary>
    public interface IEffectSourceDetails
    {
        string Type { get; }

        IEffectSourceDetails Clone();

        /// <summary>
        /// Reads the class that "type" names and writes the object as it is.
        /// </summary>
        public class Converter : JsonConverter
        {
            /// <summary>
            /// A shared instance that callers can register in serializer settings; the converter
            /// holds no state.
            /// </summary>
            public static readonly Converter Instance = new Converter();

            /// <summary>
            /// Matches the interface and also every class that implements it.
            /// </summary>
            public override bool CanConvert(Type objectType) => typeof(IEffectSourceDetails).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => serializer.Serialize(writer, value);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var json = JObject.Load(reader);
                // The match is exact and case-sensitive. A missing "type" gives null, which falls
                // to the last arm and throws with empty quotes.
                var type = json.Value<string>("type") switch
                {
                    "stream-labs-donation" => typeof(StreamLabsDonationSourceDetails),
                    "tiktok-gift" => typeof(TikTokGiftSourceDetails),
                    "tiktok-like" => typeof(TikTokLikeSourceDetails),
                    "tiktok-follow" => typeof(TikTokFollowSourceDetails),
                    "tiktok-share" => typeof(TikTokShareSourceDetails),
                    "prirotia-test" => typeof(PriroTiaTestSourceDetails),
                    "prirotia-chaos-mode" => typeof(PriroTiaChaosModeSourceDetails),
                    "prirotia-retry" => typeof(PriroTiaRetrySourceDetails),
                    var t => throw new JsonSerializationException($"Unknown source details type: \"{t}\"")
                };
                // Passing the same serializer applies its converters and settings to the concrete
                // class's members.
                return json.ToObject(type, serializer);
            }
        }
    }
}
