/*
 * Checks that effects and effect lists survive JSON round trips under their wire names. Also
 * exercises display naming, ID sanitizing, ranges and alignment arithmetic. One builder supplies a
 * fully populated effect, and tests assert on both the written JSON shape and the values read
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriroTia.Common;
using Xunit;
using ParameterType = PriroTia.Common.ParameterBase.ParameterType;

namespace PriroTia.Common.Tests
{
    public class EffectJsonTests
    {
        /// <summary>
        /// Covers many paths at once: a pair quantity, a duration in seconds, a two-level category,
        /// a combined alignment, a fractional retry interval, and three parameter kinds, one of
        /// them with no options.
        /// </summary>
        private static Effect NewEffect() => new Effect("Give Hearts", "giveHearts")
        {
            Quantity = (2u, 5u),
            Duration = 30,
            Category = new EffectGrouping("Items", "Hearts"),
            Group = "Health",
            Alignment = new Alignment(Orderliness.Chaotic, Morality.Helpful),
            RetryInterval = (1.5, 3),
            Parameters = new ParameterList(new[]
            {
                new ParameterDef("Size", "size", new Parameter("Small", "small"), new Parameter("Large", "large", 2)),
                new ParameterDef("Tint", "tint", ParameterType.HexColor),
                new ParameterDef("Extra", "extra", ParameterType.Options),
            }),
            NoPooling = true,
            ScaleFactor = 1.5f,
        };

        [Fact]
        public void Effect_IsWrittenUnderItsJsonNamesAndReadBackEqual()
        {
            var json = JsonConvert.SerializeObject(NewEffect());
            var written = JObject.Parse(json);

            // Quantity and retry interval are written as two-element arrays. The retry's 3 seconds
            // appears as 3.0 because spans are doubles.
            Assert.Equal("[2,5]", written["quantity"].ToString(Formatting.None));
            Assert.Equal(30d, written["duration"].Value<double>());
            Assert.Equal("[1.5,3.0]", written["retryInterval"].ToString(Formatting.None));
            Assert.Equal(new[] { "Items", "Hearts" }, written["category"].ToObject<string[]>());
            // Chaotic is written as -0.3 and Helpful as 0.3.
            Assert.Equal(-0.3f, written["alignment"]["orderliness"].Value<float>());
            Assert.Equal(0.3f, written["alignment"]["morality"].Value<float>());
            // A parameter built from options gets the type "options", with its options keyed by
            // ID. The color parameter is written as "hex-color".
            Assert.Equal("options", written["parameters"]["size"]["type"].Value<string>());
            Assert.Equal("Large", written["parameters"]["size"]["options"]["large"]["name"].Value<string>());
            Assert.Equal("hex-color", written["parameters"]["tint"]["type"].Value<string>());

            // Each check runs twice: once on the written JSON, and once with "id" renamed to
            // "effectID", so reading must also accept that alternate key.
            foreach (var read in new[] { json, json.Replace("\"id\":\"giveHearts\"", "\"effectID\":\"giveHearts\"") })
            {
                var effect = JsonConvert.DeserializeObject<Effect>(read);
                Assert.Equal("giveHearts", effect.ID);
                Assert.Equal((2u, 5u), ((uint, uint))effect.Quantity);
                Assert.Equal(30d, effect.Duration.Value.TotalSeconds);
                Assert.Equal(new[] { "Items", "Hearts" }, effect.Category);
                // A single group string set in code reads back as a one-element array.
                Assert.Equal(new[] { "Health" }, effect.Group);
                Assert.Equal(new Alignment(Orderliness.Chaotic, Morality.Helpful), effect.Alignment);
                Assert.Equal((1.5, 3d), (effect.RetryInterval.Value.Minimum.TotalSeconds, effect.RetryInterval.Value.Maximum.TotalSeconds));
                Assert.True(effect.NoPooling);
                Assert.Equal(1.5f, effect.ScaleFactor);

                // Parameters keep their declared order through the round trip.
                Assert.Equal(new[] { "size", "tint", "extra" }, effect.Parameters.Select(p => p.ID));
                var size = effect.Parameters["size"];
                Assert.Equal(("Size", ParameterType.Options), (size.Name, size.Type));
                // An option given no priority reads back with priority 0.
                Assert.Equal(new[] { ("small", "Small", 0), ("large", "Large", 2) }, size.Select(p => (p.ID, p.Name, p.Priority)));
                Assert.Equal(ParameterType.HexColor, effect.Parameters["tint"].Type);
                Assert.Empty(effect.Parameters["extra"]);
            }
        }

        [Fact]
        public void EffectList_KeepsTheFirstDuplicateAndLooksUpByCategoryGroupAndRequest()
        {
            // Captures log messages so the duplicate warning can be checked. The handler is
            // removed in finally so it does not reach other tests.
            var messages = new List<string>();
            Action<string> onMessage = messages.Add;
            Log.OnMessage += onMessage;
            var first = new Effect("Zap", "zap") { Category = "Shocks", Group = "Bad" };
            EffectList list;
            try
            {
                // Two effects share the ID "zap". The list keeps the first and logs the second, so
                // the count is 3, not 4.
                list = new EffectList(new[] { first, new Effect("Zap again", "zap"), new Effect("apple", "apple") { Category = "Food" }, new Effect("Bolt", "bolt") { SortName = "0 Bolt", Group = "Bad" } });
            }
            finally { Log.OnMessage -= onMessage; }

            Assert.Equal(3, list.Count);
            Assert.Same(first, list["zap"]);
            Assert.Contains(messages, m => m.Contains("Duplicate effect ID 'zap'"));
            Assert.Equal(new[] { "zap" }, list.GetCategory("Shocks").Select(e => e.ID));
            // Group members are sorted by ID before comparing, so the result does not depend on
            // list order.
            Assert.Equal(new[] { "bolt", "zap" }, list.GetGroup("Bad").Select(e => e.ID).OrderBy(id => id));
            Assert.Same(first, list[new EffectRequest("zap")]);
            Assert.False(list.TryGetValue(new EffectRequest("none"), out _));
            // "Bolt" comes first through its sort name "0 Bolt", and "apple" precedes "Zap". That
            // order is not ordinal, under which "Z" sorts before "a".
            Assert.Equal(new[] { "bolt", "apple", "zap" }, list.Values.OrderBy(e => e, DisplaySortComparer.Instance).Select(e => e.ID));
            // Together with the next line, this shows equality ignores the name. IDs differing
            // only in case match, and two null IDs count as one.
            Assert.Contains(new Effect("Zap", "ZAP"), new HashSet<Effect>(list.Values));
            Assert.Single(new HashSet<Effect> { new Effect("a", null), new Effect("b", null) });
        }

        [Fact]
        public void EffectList_JsonKeepsAnEffectWithoutAlignment()
        {
            // "Plain" has no alignment, so its round trip checks that a missing alignment stays
            // null.
            var list = new EffectList(new[] { new Effect("Plain", "plain") { NoPooling = true, ScaleFactor = 2f }, NewEffect() });

            var read = JsonConvert.DeserializeObject<EffectList>(JsonConvert.SerializeObject(list));

            Assert.Equal(new[] { "giveHearts", "plain" }, read.Keys.OrderBy(k => k));
            Assert.Null(read["plain"].Alignment);
            Assert.True(read["plain"].NoPooling);
            Assert.Equal(2f, read["plain"].ScaleFactor);
            // A JSON null reads as a null list, not an empty one.
            Assert.Null(JsonConvert.DeserializeObject<EffectList>("null"));
        }

        [Fact]
        public void Effect_WithABrokenFieldReadsAsAPartialEffect()
        {
            // Even with the value "lots" under price, ID and name still read, while note comes
            // back null although the JSON gives it.
            var effect = JsonConvert.DeserializeObject<Effect>("{\"id\":\"x\",\"name\":\"X\",\"price\":\"lots\",\"note\":\"lost\"}");

            Assert.Equal(("x", "X"), (effect.ID, effect.Name));
            Assert.Null(effect.Note);
        }

        [Fact]
        public void DisplayNames_CarryTheDurationAndIDsAreCamelCased()
        {
            // The trailing parenthesized duration is replaced: 90 seconds is shown as 1.5 minutes.
            // A duration of one unit takes the singular.
            Assert.Equal("Speed (1.5 minutes)", Effect.GetDisplayName("Speed (30 seconds)", 90));
            Assert.Equal("Speed (1 minute)", Effect.GetDisplayName("Speed", SITimeSpan.FromMinutes(1)));
            Assert.Equal("Speed (1 second)", Effect.GetDisplayName("Speed", 1));
            // A zero duration drops the suffix, a null duration leaves the name as given, and a
            // blank name becomes empty.
            Assert.Equal("Speed", Effect.GetDisplayName("Speed (5s)", 0));
            Assert.Equal("Speed (5s)", Effect.GetDisplayName("Speed (5s)", null));
            Assert.Equal(string.Empty, Effect.GetDisplayName(" ", 5));
            Assert.Equal("Speed (20 seconds)", new Effect("Speed", "speed") { Duration = 20 }.DisplayName);

            // IDs are camel-cased with punctuation removed, and a leading digit gets an underscore
            // prefix. A name with nothing usable, or null, gives "_".
            Assert.Equal("give5Hearts", Effect.SanitizeID("Give 5 Hearts!"));
            Assert.Equal("_3rdWave", Effect.SanitizeID("3rd_wave"));
            Assert.Equal("_", Effect.SanitizeID("!!"));
            Assert.Equal("_", Effect.SanitizeID(null));

            var parameters = new IParameterValue[] { new ParameterValue<string>("Red", "red", "red"), new ParameterValue<string>("Large", "large", "large") };
            // Parameter names are joined with '/' inside parentheses. With no parameters, a
            // trailing space is left after the name.
            Assert.Equal("Hat (Red/Large)", new Effect("Hat", "hat").ResolveName(parameters));
            Assert.Equal("Hat ", new Effect("Hat", "hat").ResolveName(Array.Empty<IParameterValue>()));
        }

        [Fact]
        public void Ranges_ReadFromANumberOrAPairAndClamp()
        {
            var single = JsonConvert.DeserializeObject<Effect>("{\"id\":\"a\",\"quantity\":10}").Quantity;
            var pair = JsonConvert.DeserializeObject<Effect>("{\"id\":\"a\",\"quantity\":[2,5]}").Quantity;

            // A bare number is the maximum with a minimum of 1, as in the single-value
            // constructor. A pair gives minimum and maximum.
            Assert.Equal((1u, 10u), ((uint, uint))single);
            Assert.Equal((2u, 5u), ((uint, uint))pair);
            // Against 2-5, Clamp(0) rises to 2, Clamp(9) falls to 5, and 3 is kept.
            Assert.Equal((2u, 5u, 3u), (pair.Clamp(0), pair.Clamp(9), pair.Clamp(3)));
            Assert.True(new Effect("a", "a").Quantity.IsOne);
            Assert.Equal("a [2-5]", new Effect("a", "a") { Quantity = pair }.ToString());
            Assert.Equal("[2,5]", JsonConvert.SerializeObject(pair));
            Assert.Equal((2u, 5u), ((uint, uint))JsonConvert.DeserializeObject<NumericRange<uint>?>("[2,5]").Value);
            // A single number for retryInterval sets both ends to 10 seconds, unlike quantity,
            // whose minimum stays at 1.
            var retry = JsonConvert.DeserializeObject<Effect>("{\"id\":\"a\",\"retryInterval\":10}").RetryInterval.Value;
            Assert.Equal((10d, 10d), (retry.Minimum.TotalSeconds, retry.Maximum.TotalSeconds));

            var interval = new NonNumericRange<SITimeSpan>(1, 3);
            Assert.Equal((1d, 3d, 2d), (interval.Clamp(0).TotalSeconds, interval.Clamp(4).TotalSeconds, interval.Clamp(2).TotalSeconds));
            // A range whose minimum exceeds its maximum is rejected at construction.
            Assert.Throws<ArgumentException>(() => new NonNumericRange<SITimeSpan>(3, 1));
        }

        [Fact]
        public void Alignment_OperatorsFollowTheirRules()
        {
            var alignment = new Alignment(Orderliness.Controlled, Morality.Helpful);

            // Adding an orderliness replaces that part. Adding a morality combines with it:
            // Helpful plus Harmful gives Neutral, and Helpful plus Helpful gives VeryHelpful.
            Assert.Equal(new Alignment(Orderliness.Chaotic, Morality.Helpful), alignment + Orderliness.Chaotic);
            Assert.Equal(Morality.Neutral, (Morality)(alignment + Morality.Harmful).Morality);
            Assert.Equal(Morality.VeryHelpful, (Morality)(alignment + Morality.Helpful).Morality);

            var effect = new Effect("a", "a") { Alignment = alignment };
            // On an effect that has an alignment, setting Morality adds to it, so Helpful becomes
            // Neutral. On an effect with none, the value is set as given.
            effect.Morality = Morality.Harmful;
            Assert.Equal(Morality.Neutral, (Morality)effect.Alignment.Value.Morality);
            Assert.Equal(Morality.Harmful, new Effect("b", "b") { Morality = Morality.Harmful }.Alignment.Value.Morality.EnumValue.Value);

            AlignmentValue<Morality> fromFloat = 0.3f;
            // 0.3 is Helpful's value, so it prints by name. 0.25 matches no member, so it prints
            // as the number.
            Assert.Equal(Morality.Helpful, (Morality)fromFloat);
            Assert.Equal("Helpful", fromFloat.ToString());
            Assert.Equal("0.25", new AlignmentValue<Morality>(0.25f).ToString());

            AlignmentValue<Morality> low = 0.251f, high = 0.259f;
            // 0.251 and 0.259 are unequal and ordered as their floats are.
            Assert.False(low == high);
            Assert.True(low < high && !(low > high));
            Assert.True(low <= high);

            // Alignment deconstructs into its two parts, converted back to their enums.
            var (orderliness, morality) = alignment;
            Assert.Equal((Orderliness.Controlled, Morality.Helpful), (orderliness, morality));
        }
    }
}
