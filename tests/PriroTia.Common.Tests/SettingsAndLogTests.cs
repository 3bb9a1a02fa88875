/*
 * Checks UISettings.Merge and the static Log sinks. Awaits are bounded by WAIT, so a callback that
 * never fires fails the test instead of hanging it. The Log handlers stay subscribed only for the
 * test's own run, because those events are static and seen by every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace PriroTia.Common.Tests
{
    public class SettingsAndLogTests
    {
        private static readonly TimeSpan WAIT = TimeSpan.FromSeconds(10);

        [Fact]
        public async Task UISettings_MergeReplacesOrSkipsEntriesAndRaisesOnMerged()
        {
            var settings = new UISettings();
            settings.Entries["volume"] = new UISettingsEntry { value = "1" };
            var merged = new TaskCompletionSource();
            settings.OnMerged += () => merged.TrySetResult();

            // With allowNewEntries false, the existing volume is replaced and the new speed key is
            // dropped.
            settings.Merge(new Dictionary<string, UISettingsEntry> { ["volume"] = new UISettingsEntry { value = "0.5" }, ["speed"] = new UISettingsEntry { value = "2" } }, allowNewEntries: false);
            await merged.Task.WaitAsync(WAIT);
            Assert.Equal(new[] { ("volume", "0.5") }, settings.Entries.Select(e => (e.Key, e.Value.value)));

            // Merging another UISettings adds speed, so this overload accepts new keys.
            settings.Merge(new UISettings(null, new Dictionary<string, UISettingsEntry> { ["speed"] = new UISettingsEntry { value = "2" } }));
            Assert.Equal("2", settings.Entries["speed"].value);
        }

        [Fact]
        public async Task Log_ReachesOnMessageAndEventPosted()
        {
            // A unique source marks this test's messages and event among any others that the
            // static Log delivers.
            var source = Guid.NewGuid().ToString();
            var messages = new List<string>();
            var posted = new TaskCompletionSource<Event>();
            // The list is locked for every add and read, so handler calls and the assertions never
            // use it at the same time.
            Action<string> onMessage = m => { lock (messages) messages.Add(m); };
            Action<Event> onEvent = e => { if (e.Source == source) posted.TrySetResult(e); };
            Log.OnMessage += onMessage;
            Log.EventPosted += onEvent;
            try
            {
                // Only omitTimestamp: true gives the bare text; the other calls are expected to
                // gain a bracketed prefix, as the checks below show.
                Log.Message($"plain {source}", omitTimestamp: true);
                Log.Message($"stamped {source}");
                Log.Error($"error {source}");
                Log.Debug($"debug {source}");
                Log.PostEvent(new { hp = 5 }, source, LogLevel.Warning, "a", "b");

                var evt = await posted.Task.WaitAsync(WAIT);
                // PostEvent serializes the object to JSON for Message and keeps the given level
                // and tags.
                Assert.Equal(("{\"hp\":5}", LogLevel.Warning), (evt.Message, evt.Level));
                Assert.Equal(new[] { "a", "b" }, evt.Tags);
            }
            finally
            {
                Log.OnMessage -= onMessage;
                Log.EventPosted -= onEvent;
            }

            lock (messages)
            {
                Assert.Contains($"plain {source}", messages);
                Assert.Contains(messages, m => m.StartsWith("[") && m.EndsWith($"] stamped {source}"));
                Assert.Contains(messages, m => m.EndsWith($"] error {source}"));
                Assert.Contains(messages, m => m.EndsWith($"] debug {source}"));
            }
        }
    }
}
