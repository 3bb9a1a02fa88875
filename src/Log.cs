/*
 * Writes timestamped lines to the console and passes each written line to OnMessage subscribers,
 * while structured events go to EventPosted subscribers on a background task. Message and Debug
 * write to standard output and Error writes to standard error. Debug calls are dropped from builds
 * of callers that do not define DEBUG.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PriroTia.Common
{
	public static class Log
	{
		public static event Action<string> OnMessage;
		public static event Action<Event> EventPosted;

		private static readonly JsonSerializerSettings JSON_SETTINGS = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

		[System.Diagnostics.Conditional("DEBUG")]
		public static void Debug(object message)
		{
			Write(Console.Out, message, LogLevel.Debug);
		}
		public static void Message(object message, bool omitTimestamp = false)
		{
			Write(Console.Out, message, LogLevel.Message, omitTimestamp);
		}
		public static void Error(object message)
		{
			Write(Console.Error, message, LogLevel.Error);
		}
		public static void Error(Exception ex, string message)
		{
			Write(Console.Error, message + Environment.NewLine + ex, LogLevel.Error);
		}

		private static void Write(TextWriter writer, object message, LogLevel level, bool omitTimestamp = false)
		{
			// The timestamp is UTC in the default DateTimeOffset format, and a null message prints
			// as "(null)".
			var output = (omitTimestamp ? string.Empty : $"[{DateTimeOffset.UtcNow}] ") + (message?.ToString() ?? "(null)");

			writer.Write("> ");
			writer.WriteLine(output);

			// Subscribers get the line without the "> " prefix that goes to the console.
			OnMessage?.Invoke(output);
		}

		public static void PostEvent(object message, object source, params string[] tags) => PostEvent(message, source, LogLevel.Message, tags);
		/// <summary>
		/// The cast selects the IEnumerable overload; without it this call would resolve to itself.
		/// </summary>
		public static void PostEvent(object message, object source, LogLevel level, params string[] tags) => PostEvent(message, source, level, (IEnumerable<string>)tags);
		/// <summary>
		/// An object message is turned into JSON with null fields left out; a null message or
		/// source becomes "(null)".
		/// </summary>
		public static void PostEvent(object message, object source, LogLevel level = LogLevel.Message, IEnumerable<string> tags = null)
			=> PostEvent(message == null ? "(null)" : JsonConvert.SerializeObject(message, JSON_SETTINGS), source?.ToString() ?? "(null)", level, tags);
		/// <summary>
		/// Handlers run on a task, so the caller does not wait for them. A handler exception is
		/// logged through Error instead of being thrown, and null tags become an empty sequence.
		/// </summary>
		public static void PostEvent(string message, string source, LogLevel level = LogLevel.Message, IEnumerable<string> tags = null)
			=> Task.Factory.StartNew(() =>
				{
					var evt = new Event { Message = message, Level = level, Source = source, Tags = tags ?? Enumerable.Empty<string>() };
					try { EventPosted?.Invoke(evt); } catch (Exception ex) { Error(ex); }
				});

		/// <summary>
		/// Raises OnMessage with the same formatting as Write but writes nothing to the console,
		/// and does nothing when there are no subscribers.
		/// </summary>
		public static void InvokeOnMessage(object message, bool omitTimestamp = false)
		{
			if (OnMessage == null) return;
			var prefix = omitTimestamp ? string.Empty : $"[{DateTimeOffset.UtcNow}] ";
			OnMessage.Invoke(prefix + (message?.ToString() ?? "(null)"));
		}
	}
}
