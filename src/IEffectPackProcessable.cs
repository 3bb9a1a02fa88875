/*
 * Describes a request an effect pack can process: its ID, an optional link to the request it
 * follows up, and retry limits and counters that stay settable between attempts.
 */
namespace PriroTia.Common
{
    using System;
    using Newtonsoft.Json;

    public interface IEffectPackProcessable
    {
        Guid ID { get; }

        /// <summary>
        /// Fixed JSON keys keep these names camelCase under any serializer settings.
        /// </summary>
        [JsonProperty(PropertyName = "followUpTo")]
        Guid? FollowUpTo { get; }

        [JsonProperty(PropertyName = "followUpIndex")]
        uint? FollowUpIndex { get; }

        SITimeSpan AttemptDuration { get; set; }

        uint AttemptCount { get; set; }

        uint? RetryMaxAttempts { get; set; }

        SITimeSpan? RetryMaxTime { get; set; }

        [JsonProperty(PropertyName = "retryInterval")]
        NonNumericRange<SITimeSpan>? RetryInterval { get; set; }

        [JsonProperty(PropertyName = "aggressiveRetry")]
        bool AggressiveRetry { get; set; }

        /// <summary>
        /// Never serialized, so it stays local to this process.
        /// </summary>
        [JsonIgnore]
        bool LocalTest { get; set; }

        IEffectPackProcessable GetFollowUp(uint index);
    }
}
