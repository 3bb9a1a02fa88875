/*
 * Describes a named event with a string-keyed data dictionary and takes part in effect-pack
 * processing through IEffectPackProcessable. The event type, data, internal flag, aggressive-retry
 * flag and follow-up link are serialized. Attempt counters, retry limits and the local-test flag
 * are JSON-ignored and stay with the local instance. GetFollowUp makes a child block that links
 * back to this one.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroTia.Common
{
	[Serializable]
	public class GenericEventBlock : PriroTiaBlock, IEffectPackProcessable
	{
		[JsonProperty(PropertyName = "internal")]
		public bool Internal;
		[JsonProperty(PropertyName = "eventType")]
		public string EventType;
		[JsonProperty(PropertyName = "data")]
		public Dictionary<string, object> Data;

		/// <summary>
		/// The interface ID is this block's own ID from the base class.
		/// </summary>
		[JsonIgnore] Guid IEffectPackProcessable.ID => ID;
		[JsonProperty(PropertyName = "aggressiveRetry")] public bool AggressiveRetry { get; set; }
		[JsonProperty(PropertyName = "followUpTo")] public Guid? FollowUpTo { get; }
		[JsonProperty(PropertyName = "followUpIndex")] public uint? FollowUpIndex { get; }
		/// <summary>
		/// Attempt and retry state is never serialized, so a deserialized block starts with zero or
		/// null here.
		/// </summary>
		[JsonIgnore] public SITimeSpan AttemptDuration { get; set; }
		[JsonIgnore] public uint AttemptCount { get; set; }
		[JsonIgnore] public uint? RetryMaxAttempts { get; set; }
		[JsonIgnore] public SITimeSpan? RetryMaxTime { get; set; }
		[JsonIgnore] public NonNumericRange<SITimeSpan>? RetryInterval { get; set; }
		[JsonIgnore] public bool LocalTest { get; set; }

		IEffectPackProcessable IEffectPackProcessable.GetFollowUp(uint index) => GetFollowUp(index);

		public GenericEventBlock(string eventType) : base(BlockType.GenericEvent)
		{
			EventType = eventType;
			Data = new Dictionary<string, object>();
		}
		public GenericEventBlock(string eventType, bool @internal) : base(BlockType.GenericEvent)
		{
			EventType = eventType;
			Data = new Dictionary<string, object>();
			Internal = @internal;
		}
		public GenericEventBlock(string eventType, IEnumerable<KeyValuePair<string, object>> data) : base(BlockType.GenericEvent)
		{
			EventType = eventType;
			Data = data.ToDictionary();
		}
		public GenericEventBlock(string eventType, IEnumerable<KeyValuePair<string, object>> data, bool @internal) : base(BlockType.GenericEvent)
		{
			EventType = eventType;
			Data = data.ToDictionary();
			Internal = @internal;
		}
		/// <summary>
		/// In this class only GetFollowUp calls this constructor, and it is the only place
		/// FollowUpTo and FollowUpIndex are set.
		/// </summary>
		private GenericEventBlock(string eventType, IEnumerable<KeyValuePair<string, object>> data, Guid followUpTo, uint followUpIndex) : base(BlockType.GenericEvent)
		{
			EventType = eventType;
			Data = data.ToDictionary();
			FollowUpTo = followUpTo;
			FollowUpIndex = followUpIndex;
		}

		/// <summary>
		/// The child gets a fresh ID from IDSource and points FollowUpTo at this block's ID with
		/// the given index. Its attempt count and duration restart at zero, and it copies the retry
		/// limits, interval, local-test flag and internal flag.
		/// </summary>
		public GenericEventBlock GetFollowUp(uint index) => new GenericEventBlock(EventType, Data, ID, index) { ID = IDSource(), AttemptCount = 0, AttemptDuration = SITimeSpan.Zero, LocalTest = LocalTest, RetryInterval = RetryInterval, RetryMaxAttempts = RetryMaxAttempts, RetryMaxTime = RetryMaxTime, Internal = Internal };
	}
}
