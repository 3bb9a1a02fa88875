/*
 * Models one request to run an effect as a JSON block that names the effect, the viewers and
 * target, the cost and quantity, and the retry, repeat and timeout settings. A request is built
 * from an effect ID or an Effect and then filled in through its public members. Pack processing
 * reaches it through IEffectPackProcessable, which reads its ID and attempt counters and asks it
 * for follow-ups. GetFollowUp derives a child request that points back to this one and carries
 * copies of most settings.
 */
using Newtonsoft.Json;
using System;
using PriroTia.Common.Converters;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JsonException = Newtonsoft.Json.JsonException;

namespace PriroTia.Common
{
    [Serializable, JsonConverter(typeof(EffectRequestConverter))]
    public class EffectRequest : PriroTiaBlock, IEffectPackProcessable
    {
        [JsonProperty(PropertyName = "effectID")] public readonly string EffectID;
        [JsonProperty(PropertyName = "effect")] public readonly Effect Effect;

        [JsonProperty(PropertyName = "quantity")] public uint Quantity;
        [JsonProperty(PropertyName = "parameters")] public ParameterResults Parameters;
        [JsonProperty(PropertyName = "viewers")] public List<UserRecord> Viewers;
        [JsonProperty(PropertyName = "duration")] public SITimeSpan Duration;
        [JsonProperty(PropertyName = "target")] public UserRecord Target;
        [JsonProperty(PropertyName = "origin")] public UserRecord Origin;

        [JsonProperty(PropertyName = "attemptCount")] public uint AttemptCount;

        [JsonProperty(PropertyName = "attemptDuration")] public SITimeSpan AttemptDuration;

        [JsonProperty(PropertyName = "attemptInitialTime"), JsonConverter(typeof(UnixTimestampConverter))]
        public DateTimeOffset AttemptInitialTime;

        [JsonProperty(PropertyName = "free")] public bool Free;
        [JsonProperty(PropertyName = "ignoreStateChecks")] public bool IgnoreStateChecks;
        [JsonProperty(PropertyName = "skipPipelineDelay")] public bool SkipPipelineDelay;

        /// <summary>
        /// FollowUpTo and FollowUpIndex are get-only, so only the private follow-up constructor
        /// sets them; a request built by either public constructor leaves both null.
        /// </summary>
        [JsonProperty(PropertyName = "followUpTo")] public Guid? FollowUpTo { get; }
        [JsonProperty(PropertyName = "followUpIndex")] public uint? FollowUpIndex { get; }

        /// <summary>
        /// LocalTest and Queued are kept out of JSON; a follow-up inherits LocalTest but not
        /// Queued.
        /// </summary>
        [JsonIgnore] public bool LocalTest { get; set; }

        [JsonIgnore] public bool Queued;

        [JsonProperty(PropertyName = "args")] public Dictionary<string, object> Arguments;

        [JsonProperty(PropertyName = "priority")] public bool Priority;
        [JsonProperty(PropertyName = "anonymous")] public bool Anonymous;
        [JsonProperty(PropertyName = "admin")] public bool Admin { get; set; }
        [JsonProperty(PropertyName = "ignoreMaxQueueLength")] public bool IgnoreMaxQueueLength { get; set; }
        [JsonProperty(PropertyName = "cost")] public long Cost;

        /// <summary>
        /// The DefaultValue of 1 matches the initializer, so a request whose count is never set
        /// runs once; RepeatDelay likewise starts at 1 through SITimeSpan's conversion from a
        /// number.
        /// </summary>
        [JsonProperty(PropertyName = "repeat"), DefaultValue(1)]
        public uint Repeat = 1;
        [JsonProperty(PropertyName = "repeatDelay")]
        public SITimeSpan RepeatDelay = 1;

        [JsonProperty(PropertyName = "responseTimeout")]
        public SITimeSpan? ResponseTimeout;

        [JsonProperty(PropertyName = "retryMaxAttempts")]
        public uint? RetryMaxAttempts { get; set; }

        [JsonProperty(PropertyName = "retryMaxTime")]
        public SITimeSpan? RetryMaxTime { get; set; }

        [JsonProperty(PropertyName = "retryInterval")]
        public NonNumericRange<SITimeSpan>? RetryInterval { get; set; }

        [JsonProperty(PropertyName = "aggressiveRetry")]
        public bool AggressiveRetry { get; set; }

        [JsonProperty(PropertyName = "errorOverride")]
        public string ErrorOverride;

        [JsonProperty(PropertyName = "sourceDetails")]
        [JsonConverter(typeof(IEffectSourceDetails.Converter))]
        public IEffectSourceDetails SourceDetails;

        public EffectRequest(string effectID) : base(BlockType.EffectRequest) => EffectID = effectID;

        /// <summary>
        /// The effect must be non-null, because the chained constructor reads effect.ID to fill
        /// EffectID.
        /// </summary>
        public EffectRequest(Effect effect) : this(effect.ID) => Effect = effect;

        private EffectRequest(Effect effect, Guid followUpTo, uint followUpIndex) : this(effect)
        {
            FollowUpTo = followUpTo;
            FollowUpIndex = followUpIndex;
        }

        [JsonIgnore] public string DisplayViewer => ViewerName();

        [JsonIgnore] public string DisplayViewerPortable => ViewerNamePortable();

        /// <summary>
        /// Names a viewer only when exactly one is listed. A null or empty Viewers list, or two or
        /// more entries, gives "the crowd", or "a ghost" when Anonymous is set; a single entry that
        /// is null or has a null Name falls back the same way.
        /// </summary>
        public string ViewerName()
        {
            string fallback() => Anonymous ? "a ghost" : "the crowd";
            return (Viewers?.Count ?? 0) == 1 ? Viewers[0]?.Name ?? fallback() : fallback();
        }

        /// <summary>
        /// Follows the same rule as ViewerName but reads PortableName from the single viewer.
        /// </summary>
        public string ViewerNamePortable()
        {
            string fallback() => Anonymous ? "a ghost" : "the crowd";
            return (Viewers?.Count ?? 0) == 1 ? Viewers[0]?.PortableName ?? fallback() : fallback();
        }

        Guid IEffectPackProcessable.ID => ID;

        SITimeSpan IEffectPackProcessable.AttemptDuration { get => AttemptDuration; set => AttemptDuration = value; }
        uint IEffectPackProcessable.AttemptCount { get => AttemptCount; set => AttemptCount = value; }
        IEffectPackProcessable IEffectPackProcessable.GetFollowUp(uint index) => GetFollowUp(index);

        /// <summary>
        /// The child gets a fresh ID from IDSource and this request's ID as FollowUpTo, and
        /// reference members are cloned so the two share no mutable objects. Arguments, Repeat,
        /// RepeatDelay, SkipPipelineDelay, AggressiveRetry and the attempt fields are not carried
        /// over and keep their initial values, so a follow-up starts with no attempts and Repeat 1.
        /// Effect must be set, since the private constructor chains through effect.ID.
        /// </summary>
        public EffectRequest GetFollowUp(uint index) => new EffectRequest(Effect, ID, index)
        {
            ID = IDSource(),
            Admin = Admin,
            Anonymous = Anonymous,
            Cost = Cost,
            Duration = Duration,
            ErrorOverride = ErrorOverride,
            Free = Free,
            IgnoreMaxQueueLength = IgnoreMaxQueueLength,
            IgnoreStateChecks = IgnoreStateChecks,
            LocalTest = LocalTest,
            Origin = Origin?.Clone(),
            Parameters = Parameters?.Clone(),
            Priority = Priority,
            Quantity = Quantity,
            ResponseTimeout = ResponseTimeout,
            RetryInterval = RetryInterval,
            RetryMaxAttempts = RetryMaxAttempts,
            RetryMaxTime = RetryMaxTime,
            SourceDetails = SourceDetails?.Clone(),
            Target = Target?.Clone(),
            Viewers = Viewers?.Select(v => v.Clone()).ToList(),
        };
    }
}
