/*
 * Turns a JSON object into an EffectRequest; writing one back is not supported. The whole token is
 * loaded into a JObject and read by key, so field order in the input does not matter and the
 * nested "effect" object can be read twice. Missing values get defaults, and several fields are
 * then derived from others: Origin from Target, AggressiveRetry from the source details, and
 * Anonymous from the viewer list. A local iterator turns each entry under "parameters" into a
 * typed value, chosen by that entry's "type" field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common.Converters
{
    internal class EffectRequestConverter : JsonConverter<EffectRequest>
    {
        /// <summary>
        /// Serializing an EffectRequest through this converter always throws NotSupportedException.
        /// </summary>
        public override void WriteJson(JsonWriter writer, EffectRequest value, JsonSerializer serializer)
            => throw new NotSupportedException();

        public override EffectRequest ReadJson(JsonReader reader, Type objectType, EffectRequest existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null yields a null request rather than an attempt to load an object.
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jObject = JObject.Load(reader);

            // Top-level "duration" wins, then the effect's own "duration", then 0; for example, no
            // top-level value and an effect duration of 5 gives 5.0. Quantity and Repeat default
            // to 1 and Cost to 0. Target, Origin and SourceDetails are read only when their tokens
            // are JSON objects.
            var effectRequest = new EffectRequest(jObject["effect"]?.ToObject<Effect>(serializer))
            {
                ID = Guid.Parse(jObject["effectRequestID"]?.ToString()),
                Quantity = jObject.Value<uint?>("quantity") ?? 1,
                Duration = (float)(jObject.Value<double?>("duration") ?? jObject["effect"]?.Value<double?>("duration") ?? 0f),
                Repeat = jObject.Value<uint?>("repeat") ?? 1,
                RepeatDelay = (float)(jObject.Value<double?>("repeatDelay") ?? 0f),

                Cost = jObject.Value<uint?>("cost") ?? 0,
                Target = (jObject["target"] as JObject)?.ToObject<UserRecord>(serializer),
                Origin = (jObject["origin"] as JObject)?.ToObject<UserRecord>(serializer),
                SourceDetails = (jObject["sourceDetails"] as JObject)?.Pipe(it => (IEffectSourceDetails)IEffectSourceDetails.Converter.Instance.ReadJson(it.CreateReader(), typeof(IEffectSourceDetails), null, serializer)),

                Parameters = new ParameterResults(enumerate(jObject["parameters"] as JObject))
            };

            // A request with no origin is treated as coming from its target.
            effectRequest.Origin ??= effectRequest.Target;

            // An explicit "aggressiveRetry" value wins; otherwise only TikTok-sourced requests
            // retry aggressively.
            effectRequest.AggressiveRetry = jObject.Value<bool?>("aggressiveRetry") ?? (effectRequest.SourceDetails is TikTokSourceDetails);

            // When flagged anonymous, "contributors" and "requester" are ignored entirely.
            if (jObject.Value<bool?>("anonymous") == true)
                effectRequest.Viewers = [];
            else
            {
                // A missing or non-array "contributors" gives an empty list, so the requester can
                // still be appended.
                effectRequest.Viewers = jObject["contributors"] is JArray contributors ? contributors.ToObject<List<UserRecord>>(serializer) ?? [] : [];

                var requester = jObject["requester"]?.ToObject<UserRecord>(serializer);

                if (requester != null)
                    effectRequest.Viewers.Add(requester);
            }

            // Anonymous comes from the final viewer count, so a request with no contributors and
            // no requester is also anonymous.
            effectRequest.Anonymous = (effectRequest.Viewers?.Count ?? 0) == 0;

            effectRequest.Admin = jObject.Value<bool?>("admin") ?? false;
            effectRequest.Free = jObject.Value<bool?>("free") ?? false;
            effectRequest.Priority = jObject.Value<bool?>("priority") ?? false;
            effectRequest.IgnoreMaxQueueLength = jObject.Value<bool?>("ignoreMaxQueueLength") ?? false;
            effectRequest.IgnoreStateChecks = jObject.Value<bool?>("ignoreStateChecks") ?? false;
            effectRequest.SkipPipelineDelay = jObject.Value<bool?>("skipPipelineDelay") ?? false;

            // Both retry limits stay null when absent, unlike the flags above.
            effectRequest.RetryMaxAttempts = jObject.Value<uint?>("retryMaxAttempts");
            effectRequest.RetryMaxTime = jObject.Value<double?>("retryMaxTime");

            // Needs an array of at least two elements; only the first two are used and a null
            // element becomes 0, so [1.5, null, 9] gives (1.5, 0).
            effectRequest.RetryInterval = jObject["retryInterval"] is not JArray { Count: > 1 } retryInterval ? null
                : ((SITimeSpan)((double?)retryInterval[0] ?? 0), (SITimeSpan)((double?)retryInterval[1] ?? 0));

            return effectRequest;

            // A null parameters object yields nothing. An entry that is not an object or has no
            // "type" throws, Options maps to a string value, HexColor to a color, and any other
            // type throws with its name.
            IEnumerable<KeyValuePair<string, IParameterValue>> enumerate(JObject parameters)
            {
                if (parameters == null)
                    yield break;

                foreach (KeyValuePair<string, JToken> pair in parameters)
                    yield return new KeyValuePair<string, IParameterValue>(pair.Key, (pair.Value as JObject)?.GetValue("type")?.ToObject<ParameterBase.ParameterType>() switch
                    {
                        null => throw new System.Runtime.Serialization.SerializationException("Parameter type is missing."),
                        ParameterBase.ParameterType.Options => pair.Value?.ToObject<ParameterValue<string>>(serializer),
                        ParameterBase.ParameterType.HexColor => (IParameterValue)pair.Value?.ToObject<ParameterColor>(serializer),
                        var t => throw new System.Runtime.Serialization.SerializationException($"Unknown parameter type: \"{t:G}\"")
                    });
            }
        }
    }
}
