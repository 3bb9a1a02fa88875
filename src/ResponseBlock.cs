/*
 * Abstract base for reply blocks: holds the request GUID, a follow-up link, message text and
 * optional error details.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace PriroTia.Common
{
	public abstract class ResponseBlock : PriroTiaBlock
	{
		[JsonProperty(PropertyName = "request")]
		public Guid Request;
		[JsonProperty(PropertyName = "followUpTo")]
		public readonly Guid? FollowUpTo;
		[JsonProperty(PropertyName = "followUpIndex")]
		public readonly uint? FollowUpIndex;

		[JsonProperty(PropertyName = "message")]
		public string Message;
		[JsonProperty(PropertyName = "messageID")]
		public string MessageID;
		/// <summary>
		/// Under DefaultValueHandling.Ignore, Abnormal is left out of the JSON when null, and
		/// ErrorSource when it equals its type's default.
		/// </summary>
		[JsonProperty(PropertyName = "abnormal", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool? Abnormal;
		[JsonProperty(PropertyName = "errorSource", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public ErrorSource ErrorSource;

		/// <summary>
		/// After Json.NET deserialization, a missing or null message reads as empty; a block built
		/// in code can still hold null.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			if (Message == null)
				Message = string.Empty;
		}

		protected ResponseBlock(BlockType type) : base(type) { }
	}
}
