/*
 * Checks the JSON wire format through Newtonsoft.Json: effect requests and user records are read
 * from hand-written JSON, while responses and blocks are written with JObject.FromObject and
 * inspected by property name. Most request cases go through Read, which wraps the fields under
 * test in one fixed request envelope. Other tests cover follow-ups, which copy set fields under a
 * new ID, and the sorting of each effect status into exactly one category.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriroTia.Common;
using PriroTia.Games;
using Xunit;

namespace PriroTia.Common.Tests
{
    public class WireTests
    {
        /// <summary>
        /// A fixed ID lets the parsed request be compared with a known Guid.
        /// </summary>
        private const string REQUEST_ID = "6f1c1a52-5b8f-4d0a-9d5e-1f2a3b4c5d6e";

        /// <summary>
        /// The fields text is spliced straight after the effect object, so it must start with a
        /// comma or be empty; the envelope always gives an effect with ID spawn and duration 15.
        /// </summary>
        private static EffectRequest Read(string fields) => JsonConvert.DeserializeObject<EffectRequest>(
            $"{{\"type\":\"effectRequest\",\"effectRequestID\":\"{REQUEST_ID}\",\"effect\":{{\"id\":\"spawn\",\"name\":\"Spawn\",\"duration\":15}}{fields}}}");

        [Fact]
        public void EffectRequest_IsReadFromTheWire()
        {
            var request = Read(",\"quantity\":3," +
                "\"parameters\":{\"size\":{\"name\":\"Large\",\"type\":\"options\",\"value\":\"large\"},\"tint\":{\"name\":\"Orange\",\"type\":\"hex-color\",\"value\":\"#FF8800\"}}," +
                "\"requester\":{\"ccUID\":\"u1\",\"profile\":\"twitch\",\"originID\":\"42\",\"name\":\"Ann\"}," +
                "\"contributors\":[{\"ccUID\":\"u2\",\"service\":\"youtube\",\"id\":\"7\",\"name\":\"Bob\"}]," +
                "\"sourceDetails\":{\"type\":\"tiktok-gift\",\"giftID\":5,\"giftName\":\"Rose\",\"cost\":1}," +
                "\"retryInterval\":[1.5,3]");

            Assert.Equal(Guid.Parse(REQUEST_ID), request.ID);
            Assert.Equal(("spawn", "Spawn"), (request.EffectID, request.Effect.Name));
            // The JSON has no repeat field, so Repeat reads as 1, and the effect's 15 seconds
            // become Duration.
            Assert.Equal((3u, 15d, 1u), (request.Quantity, request.Duration.TotalSeconds, request.Repeat));
            Assert.Equal("large", request.Parameters["size"].Value);
            Assert.Equal(ParameterBase.ParameterType.HexColor, request.Parameters["tint"].Type);
            // The hex-color value "#FF8800" is turned into a Color with red 0xFF, green 0x88 and
            // blue 0x00.
            Assert.Equal(Color.FromArgb(0xFF, 0x88, 0x00), request.Parameters["tint"].Value);
            // Viewer IDs join service and ID with an underscore, and contributors come before the
            // requester.
            Assert.Equal(new[] { "youtube_7", "twitch_42" }, request.Viewers.Select(v => v.ID));
            Assert.False(request.Anonymous);
            // With more than one viewer the display name is a group phrase rather than any single
            // name.
            Assert.Equal("the crowd", request.DisplayViewer);
            Assert.Equal("Rose", Assert.IsType<TikTokGiftSourceDetails>(request.SourceDetails).GiftName);
            // No aggressiveRetry field is sent here, yet it reads true, while the plain request
            // below reads false.
            Assert.True(request.AggressiveRetry);
            // The two-element retryInterval array gives the minimum and maximum as seconds.
            Assert.Equal((1.5, 3d), (request.RetryInterval.Value.Minimum.TotalSeconds, request.RetryInterval.Value.Maximum.TotalSeconds));

            // A top-level duration of 4 replaces the effect's 15, and a lone requester is shown by
            // name.
            var single = Read(",\"duration\":4,\"requester\":{\"ccUID\":\"u1\",\"profile\":\"twitch\",\"originID\":\"42\",\"name\":\"Ann\"}");
            Assert.Equal((4d, "Ann"), (single.Duration.TotalSeconds, single.DisplayViewer));
            Assert.Empty(single.Parameters);
            Assert.False(single.AggressiveRetry);

            // Marking the request anonymous empties Viewers even though a requester is given.
            var anonymous = Read(",\"anonymous\":true,\"requester\":{\"ccUID\":\"u1\",\"profile\":\"twitch\",\"originID\":\"42\",\"name\":\"Ann\"}");
            Assert.Empty(anonymous.Viewers);
            Assert.True(anonymous.Anonymous);
            Assert.Equal("a ghost", anonymous.DisplayViewer);
        }

        [Fact]
        public void EffectRequest_WithABadParameterOrSourceIsRefused()
        {
            // Each refusal has its own exception: a missing or numeric type gives
            // SerializationException, an unknown type name or color text gives ArgumentException,
            // and an unknown source type gives JsonSerializationException.
            Assert.Equal("Parameter type is missing.", Assert.Throws<SerializationException>(() => Read(",\"parameters\":{\"a\":{\"name\":\"A\",\"value\":\"a\"}}")).Message);
            Assert.Equal("Unknown parameter type: \"7\"", Assert.Throws<SerializationException>(() => Read(",\"parameters\":{\"a\":{\"name\":\"A\",\"type\":7}}")).Message);
            Assert.Equal("Could not convert 'slider' to ParameterType.", Assert.Throws<ArgumentException>(() => Read(",\"parameters\":{\"a\":{\"name\":\"A\",\"type\":\"slider\"}}")).Message);
            Assert.StartsWith("Unknown color code.", Assert.Throws<ArgumentException>(() => Read(",\"parameters\":{\"a\":{\"name\":\"A\",\"type\":\"hex-color\",\"value\":\"orange\"}}")).Message);
            Assert.Throws<JsonSerializationException>(() => Read(",\"sourceDetails\":{\"type\":\"carrier-pigeon\"}"));
        }

        [Fact]
        public void FollowUps_GetANewIDAndCopyTheListedFields()
        {
            var request = Read(",\"quantity\":3,\"cost\":50,\"aggressiveRetry\":true,\"parameters\":{\"size\":{\"name\":\"Large\",\"type\":\"options\",\"value\":\"large\"}}," +
                "\"requester\":{\"ccUID\":\"u1\",\"profile\":\"twitch\",\"originID\":\"42\",\"name\":\"Ann\"},\"sourceDetails\":{\"type\":\"prirotia-test\"},\"retryMaxAttempts\":4");
            // A nonzero count makes it visible that the follow-up starts again at zero.
            request.AttemptCount = 2;

            var followUp = request.GetFollowUp(1);

            Assert.NotEqual(request.ID, followUp.ID);
            Assert.Equal((request.ID, 1u), (followUp.FollowUpTo.Value, followUp.FollowUpIndex.Value));
            // Quantity, cost, duration and the retry limit are all carried over, along with the
            // parameters.
            Assert.Equal((3u, 50L, 15d, 4u), (followUp.Quantity, followUp.Cost, followUp.Duration.TotalSeconds, followUp.RetryMaxAttempts.Value));
            Assert.Equal("large", followUp.Parameters["size"].Value);
            // Viewers are equal by value but are new objects, so changing one request's viewers
            // leaves the other alone.
            Assert.NotSame(request.Viewers[0], followUp.Viewers[0]);
            Assert.Equal(request.Viewers, followUp.Viewers);
            Assert.IsType<PriroTiaTestSourceDetails>(followUp.SourceDetails);
            // The attempt count and aggressive retry are not carried over, even though the source
            // sent aggressiveRetry as true.
            Assert.Equal((0u, false), (followUp.AttemptCount, followUp.AggressiveRetry));

            // A generic event block follows the same follow-up rules, keeping its event type, data
            // and retry limit.
            var block = new GenericEventBlock("ping", new Dictionary<string, object> { ["a"] = 1 }) { AttemptCount = 3, RetryMaxAttempts = 2, AggressiveRetry = true };
            var next = block.GetFollowUp(2);
            Assert.NotEqual(block.ID, next.ID);
            Assert.Equal((block.ID, 2u), (next.FollowUpTo.Value, next.FollowUpIndex.Value));
            Assert.Equal(("ping", 1, 2u), (next.EventType, next.Data["a"], next.RetryMaxAttempts.Value));
            Assert.Equal((0u, false), (next.AttemptCount, next.AggressiveRetry));
        }

        [Fact]
        public void EffectResponse_IsWrittenToTheWire()
        {
            var request = Guid.NewGuid();
            // The arguments are the request ID, status, message, message ID and error source.
            var response = new EffectResponse(request, EffectStatus.FailTemporary, "Not now.", StandardErrors.BadGameState, ErrorSource.Game)
            {
                Metadata = new Dictionary<string, DataResponse>
                {
                    ["hp"] = new DataResponse("hp", 5) { Message = " " },
                    ["lives"] = new DataResponse("lives", 3) { Message = "Three" },
                }
            };

            var json = JObject.FromObject(response);

            Assert.Equal(("effectResponse", response.ID, request), (json.Value<string>("type"), json.Value<Guid>("id"), json.Value<Guid>("request")));
            // The status is written as its number, while the message ID and error source are
            // written as camel-case text.
            Assert.Equal((2, "badGameState", "game"), (json.Value<int>("status"), json.Value<string>("messageID"), json.Value<string>("errorSource")));
            // With no time given, timeRemaining is left out of the JSON rather than written as
            // null.
            Assert.Null(json["timeRemaining"]);
            var hp = (JObject)json["metadata"]["hp"];
            Assert.Equal(5, hp.Value<int>("value"));
            // Metadata entries are written with only their value, so their own ID, key, stamp,
            // type and a blank message are dropped.
            Assert.DoesNotContain(hp.Properties(), p => p.Name is "id" or "key" or "stamp" or "type" or "message");
            Assert.Equal("Three", json["metadata"]["lives"].Value<string>("message"));
            // ToString joins request ID, status and message with " - ".
            Assert.Equal($"{request} - FailTemporary - Not now.", response.ToString());
            Assert.False(response.Success);

            var delayed = new EffectResponse(request, EffectStatus.DelayUnknown, 5, null, null, null);
            Assert.Equal(5d, JObject.FromObject(delayed).Value<double>("timeRemaining"));
            // With no message, the last part of the text begins with the current UTC year.
            Assert.StartsWith($"{request} - DelayUnknown - {DateTimeOffset.UtcNow.Year}", delayed.ToString());
            Assert.True(new EffectResponse(request, EffectStatus.Success, null, null, null).Success);
        }

        [Fact]
        public void EffectStatuses_EachFallInTheirOwnCategory()
        {
            // Predicates and sample statuses are paired by index, with the zero status standing
            // for setup.
            var categories = new Func<EffectStatus, bool>[] { EffectStatusEx.IsSuccess, EffectStatusEx.IsFailure, EffectStatusEx.IsDelay, EffectStatusEx.IsTimedUpdate, EffectStatusEx.IsConnectorStatus, EffectStatusEx.IsEffectStatic, EffectStatusEx.IsSetup };
            var statuses = new[] { EffectStatus.Success, EffectStatus.FailTemporary, EffectStatus.DelayUnknown, EffectStatus.TimedBegin, EffectStatus.ConnectorAble, EffectStatus.MenuAvailable, (EffectStatus)0 };

            for (var i = 0; i < statuses.Length; i++)
            {
                // Each sample must match its own predicate and no other, and only Success counts
                // as a success.
                Assert.Equal(i, Array.FindIndex(categories, c => c(statuses[i])));
                Assert.Single(categories, c => c(statuses[i]));
                Assert.Equal(i == 0, new EffectResponse(Guid.Empty, statuses[i], null, null, null).Success);
            }
        }

        [Fact]
        public void Blocks_AreWrittenWithTheirTypeAndOwnID()
        {
            // RpcTarget is a flags value, so two targets are combined with |.
            var rpc = JObject.FromObject(new RpcBlock("refresh", 1, "a") { Target = RpcTarget.Game | RpcTarget.Pack });
            var menu = JObject.FromObject(new MenuLoadBlock(new[] { new Effect("A", "a") }) { GameName = "Game" });
            var keepAlive = JObject.FromObject(KeepAlive.Instance);
            var shutdown = JObject.FromObject(new ShutdownBlock());
            var genericEvent = JObject.FromObject(new GenericEventBlock("ping", true));

            Assert.Equal(new[] { "rpc", "menuLoad", "keepAlive", "shutdown", "genericEvent" }, new[] { rpc, menu, keepAlive, shutdown, genericEvent }.Select(b => b.Value<string>("type")));
            // Five distinct IDs show each block has its own ID, the shared KeepAlive instance
            // included.
            Assert.Equal(5, new[] { rpc, menu, keepAlive, shutdown, genericEvent }.Select(b => b.Value<Guid>("id")).Distinct().Count());
            // The flags are written as comma-separated lowercase names and read back into the same
            // value.
            Assert.Equal(("refresh", "game, pack"), (rpc.Value<string>("method"), rpc.Value<string>("target")));
            Assert.Equal("[1,\"a\"]", rpc["args"].ToString(Formatting.None));
            Assert.Equal(RpcTarget.Game | RpcTarget.Pack, rpc["target"].ToObject<RpcTarget>());
            // loadType is written as overwrite without being set, and each menu item keeps its ID.
            Assert.Equal(("Game", "overwrite", "a"), (menu.Value<string>("gameName"), menu.Value<string>("loadType"), menu["items"][0].Value<string>("id")));
            // The bool passed with the event type is written as internal.
            Assert.Equal(("ping", true), (genericEvent.Value<string>("eventType"), genericEvent.Value<bool>("internal")));
        }

        [Fact]
        public void UserRecord_ReadsFallbackNamesAndFiltersItsName()
        {
            // With no profile or originID, service and id fill in; when both pairs are present the
            // profile pair wins.
            var fallback = JsonConvert.DeserializeObject<UserRecord>("{\"ccUID\":\"u1\",\"service\":\"twitch\",\"id\":\"42\",\"name\":\"Ann ✨!\"}");
            var both = JsonConvert.DeserializeObject<UserRecord>("{\"ccUID\":\"u1\",\"profile\":\"youtube\",\"service\":\"twitch\",\"originID\":\"7\",\"id\":\"42\"}");

            Assert.Equal(("twitch", "42", "twitch_42"), (fallback.Service, fallback.ServiceID, fallback.ID));
            Assert.Equal(("youtube", "7"), (both.Service, both.ServiceID));
            // The portable name keeps "Ann " and drops the symbol and the mark, while UTF-8 keeps
            // the whole name and ASCII matches the portable one.
            Assert.Equal("Ann ", fallback.PortableName);
            Assert.Equal("Ann ✨!", fallback.SanitizedName(TextEncoding.UTF8));
            Assert.Equal("Ann ", fallback.SanitizedName(TextEncoding.Ascii));
            // When the name has no usable characters, the fifth argument is used with the
            // underscore and mark removed; with nothing usable the result is "A viewer".
            Assert.Equal("ann42", new UserRecord("u", "s", "1", "✨", "ann_42!").PortableName);
            Assert.Equal("A viewer", new UserRecord("u", "s", "1", "✨").PortableName);
            Assert.Equal("A viewer", both.SanitizedName(TextEncoding.UTF8));

            fallback.Subscriptions = new[] { "tier1" };
            // Clone gives an equal record with its own copy of the subscription array.
            var clone = fallback.Clone();
            Assert.Equal(fallback, clone);
            Assert.Equal(fallback.Subscriptions, clone.Subscriptions);
            Assert.NotSame(fallback.Subscriptions, clone.Subscriptions);
            // A different ccUID and name make the records unequal, and ccUID keeps its casing in
            // the JSON.
            Assert.NotEqual(fallback, new UserRecord("u2", "twitch", "42", "Ann"));
            Assert.Equal("u1", JObject.FromObject(fallback).Value<string>("ccUID"));
        }
    }
}
