/*
 * Checks StringFormatter, which fills a template whose brace placeholders name keys, with an
 * optional format after a colon. Values are added singly or as a dictionary, and bad or repeated
 * keys are refused.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace PriroTia.Common.Tests
{
    public class StringFormatterTests
    {
        [Fact]
        public void Template_IsFilledByKey()
        {
            // Both {name} placeholders are replaced, and {hp:X2} writes 255 as the two hex digits
            // FF.
            var formatter = new StringFormatter("{name} took {hp:X2} damage, {name}!");
            formatter.Add("name", "Ann");
            formatter.Add(new Dictionary<string, object> { ["hp"] = 255 });

            Assert.Equal("Ann took FF damage, Ann!", formatter.ToString());
            Assert.Equal("Ann took FF damage, Ann!", (string)formatter);

            var unknown = new StringFormatter("{name} and {nobody}");
            unknown.Add("name", "Ann");
            // A placeholder with no added key makes rendering throw rather than leaving the text
            // in place.
            Assert.Throws<FormatException>(() => unknown.ToString());
        }

        [Fact]
        public void Keys_MustBeValidAndNew()
        {
            var formatter = new StringFormatter("{a}");
            formatter.Add("a", 1);

            Assert.Equal("key", Assert.Throws<ArgumentException>(() => formatter.Add("a", 2)).ParamName);
            Assert.Throws<ArgumentException>(() => formatter.Add("1a", 2));
            Assert.Throws<ArgumentException>(() => formatter.TryAdd("a:b", 2));
            Assert.False(formatter.TryAdd("a", 2));
            // The dictionary mixes the taken key a with the new key b, and the key list below
            // shows b was still added.
            Assert.False(formatter.TryAdd(new Dictionary<string, object> { ["a"] = 3, ["b"] = 4 }));
            Assert.True(formatter.TryAdd("c", 5));
            Assert.Equal(new[] { "a", "b", "c" }, Array.ConvertAll(((List<KeyValuePair<string, object>>)formatter.Parameters).ToArray(), p => p.Key));
            Assert.Equal("1", formatter.ToString());
        }
    }
}
