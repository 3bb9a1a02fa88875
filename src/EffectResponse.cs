/*
 * Carries the outcome of one effect request back as a response block: a status flag set, an
 * optional time remaining, a message with its ID, and per-key metadata. The constructors turn a
 * null message into an empty string, a null error source into its default, and a null time
 * remaining into zero. The nested converter shapes metadata on the way out, and Success, DueTime
 * and ToString are computed from the stored status and time on each read.
 */
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace PriroTia.Common
{
    [Serializable]
    public class EffectResponse : ResponseBlock
    {
        [JsonProperty(PropertyName = "status")]
        public EffectStatus Status { get; }
        /// <summary>
        /// With DefaultValueHandling.Ignore, the field is left out of the JSON when it equals its
        /// default.
        /// </summary>
        [JsonProperty(PropertyName = "timeRemaining", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SITimeSpan TimeRemaining = SITimeSpan.Zero;
        [JsonProperty(PropertyName = "metadata")]
        [JsonConverter(typeof(MetadataConverter))]
        public Dictionary<string, DataResponse> Metadata;
        [JsonProperty(PropertyName = "modified")]
        public string[] Modified;

        /// <summary>
        /// True when every Success bit is set, whatever other bits are present;
        /// EffectStatusEx.IsSuccess instead tests the masked status for equality.
        /// </summary>
        [JsonIgnore]
        public bool Success => (Status & EffectStatus.Success) == EffectStatus.Success;

        /// <summary>
        /// Computed from the current clock on each read, so two reads a second apart differ by a
        /// second.
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset DueTime => DateTimeOffset.UtcNow + TimeRemaining;

        /// <summary>
        /// Produces "request - status", adds " - message" when the message is not blank, and adds
        /// the due time in round-trip UTC form when every DelayUnknown bit is set in Status.
        /// </summary>
        public override string ToString() => $"{Request} - {Status}{(string.IsNullOrWhiteSpace(Message) ? string.Empty : $" - {Message}")}{(((EffectStatus.DelayUnknown & Status) == EffectStatus.DelayUnknown) ? $" - {DueTime.ToUniversalTime():O}" : string.Empty)}";

        public EffectResponse(Guid request, EffectStatus status, string message, Enum messageID, ErrorSource? errorSource, bool? abnormal = null) : base(BlockType.EffectResponse)
        {
            Request = request;
            Status = status;
            Message = message ?? string.Empty;
            MessageID = messageID?.ToCamelCase();
            ErrorSource = errorSource ?? default;
            Abnormal = abnormal;
        }

        public EffectResponse(Guid request, EffectStatus status, SITimeSpan? timeRemaining, string message, Enum messageID, ErrorSource? errorSource, bool? abnormal = null) : this(request, status, message, messageID, errorSource, abnormal)
            => TimeRemaining = timeRemaining ?? SITimeSpan.Zero;

        /// <summary>
        /// Json.NET calls this when reading; the double time remaining is assigned through
        /// SITimeSpan's conversion from a number.
        /// </summary>
        [JsonConstructor]
        protected EffectResponse(Guid request, EffectStatus status, double timeRemaining, string message, Enum messageID, ErrorSource? errorSource, bool? abnormal = null) : this(request, status, message, messageID, errorSource, abnormal)
            => TimeRemaining = timeRemaining;

        /// <summary>
        /// This converter only writes: ReadJson throws NotSupportedException, so metadata cannot be
        /// read back through it.
        /// </summary>
        private class MetadataConverter : JsonConverter<Dictionary<string, DataResponse>>
        {
            public override void WriteJson(JsonWriter writer, Dictionary<string, DataResponse> value, JsonSerializer serializer)
            {
                if (value == null) serializer.Serialize(writer, null);
                else
                {
                    var jo = new JObject();
                    foreach (var kvp in value)
                    {
                        // Each value becomes a JObject first so its properties can be edited
                        // before writing. An entry whose message is blank loses that property, so
                        // {"message":" ","value":3} becomes {"value":3}.
                        var res = JObject.FromObject(kvp.Value);

                        if (res.TryGetValue("message", out var token) && token.TryGetValue<string>(out var messageVal) && string.IsNullOrWhiteSpace(messageVal))
                            res.Remove("message");

                        //the implement response contains these for internal processing that should not be sent
                        //dont remove the key, entry names will still be synced and have that key replaced with null
                        //this allows the client to still know the names of older metadata,
                        //and fallback to categorization off of legacy content while supporting messages without it
                        res.Remove("id");
                        res.Remove("key");
                        res.Remove("stamp");
                        res.Remove("type");

                        jo[kvp.Key] = res;
                    }

                    serializer.Serialize(writer, jo);
                }
            }

            public override Dictionary<string, DataResponse> ReadJson(JsonReader reader, Type objectType, Dictionary<string, DataResponse> existingValue, bool hasExistingValue, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
