/*
 * Wraps a read-only list copied from its input and offers a few LINQ-like helpers without
 * extension calls. The nested converter lets derived types serialize as a plain JSON array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common
{
    [Serializable]
    public class QuickList<TValue> : IReadOnlyList<TValue>
    {
        private readonly IReadOnlyList<TValue> _list;

        /// <summary>
        /// Each constructor copies its input, so later changes to the source list or array don't
        /// show here.
        /// </summary>
        public QuickList(IEnumerable<TValue> list) => _list = [.. list];
        public QuickList(TValue[] list) => _list = [.. list];
        public QuickList(params ReadOnlySpan<TValue> list) => _list = [.. list];

        public static implicit operator QuickList<TValue>(List<TValue> list) => new QuickList<TValue>(list);
        public static implicit operator QuickList<TValue>(TValue[] list) => new QuickList<TValue>(list);
        /// <summary>
        /// A single value becomes a one-item list through the span constructor.
        /// </summary>
        public static implicit operator QuickList<TValue>(TValue value) => new QuickList<TValue>(value);

        public TValue FirstOrDefault()
        {
            // An empty list gives the default of TValue rather than throwing.
            return _list.Count > 0 ? _list[0] : default;
        }

        public bool Any() => _list.Count > 0;

        public bool Any(Func<TValue, bool> predicate)
        {
            foreach (var v in _list)
                if (predicate(v))
                    return true;
            return false;
        }

        public IEnumerator<TValue> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int Count => _list.Count;

        public TValue this[int index] => _list[index];

        protected class Converter<TList> : JsonConverter<TList> where TList : QuickList<TValue>
        {
            public override void WriteJson(JsonWriter writer, TList value, JsonSerializer serializer) => serializer.Serialize(writer, value == null ? null : JArray.FromObject(value._list));

            public override TList ReadJson(JsonReader reader, System.Type objectType, TList existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                var read = serializer.Deserialize<List<TValue>>(reader);
                // TList must have a public constructor that accepts a List of TValue, such as one
                // taking IEnumerable, or CreateInstance throws; a JSON null gives null.
                return read == null ? default : (TList)Activator.CreateInstance(typeof(TList), read);
            }
        }
    }
}
