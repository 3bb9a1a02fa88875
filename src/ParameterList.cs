/*
 * Holds an ordered set of parameter definitions that can be looked up both by position and by ID.
 * Each constructor fills a dictionary and a list from the same input, so the two hold the same
 * definitions. The list keeps input order, while the dictionary serves key lookups, key
 * enumeration and Count. In JSON the set is one object keyed by ID, with each definition written
 * through its own converter minus its id, and the reader puts the key back as the id before
 * reading each definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common
{
    [JsonConverter(typeof(Converter))]
    public class ParameterList : IReadOnlyList<ParameterDef>, IReadOnlyDictionary<string, ParameterDef>
    {
        private readonly Dictionary<string, ParameterDef> _parameters;
        private readonly List<ParameterDef> _parameterList;

        public ParameterList(IEnumerable<ParameterDef> list)
        {
            // The input is materialized once so it is enumerated only a single time for both
            // collections; a duplicate ID makes ToDictionary throw.
            list = list.ToArray();
            this._parameters = list.ToDictionary((d) => d.ID);
            _parameterList = list.ToList();
        }

        /// <summary>
        /// Keys are taken as given and are not checked against each definition's ID.
        /// </summary>
        public ParameterList(IDictionary<string, ParameterDef> list)
        {
            this._parameters = list.ToDictionary();
            _parameterList = list.Values.ToList();
        }

        public ParameterList(ParameterDef[] list)
        {
            this._parameters = list.ToDictionary((d) => d.ID);
            _parameterList = list.ToList();
        }

        public static implicit operator ParameterList(List<ParameterDef> list) => new ParameterList(list);
        public static implicit operator ParameterList(Dictionary<string, ParameterDef> list) => new ParameterList(list);
        public static implicit operator ParameterList(ParameterDef[] list) => new ParameterList(list);
        /// <summary>
        /// A single definition becomes a one-item list.
        /// </summary>
        public static implicit operator ParameterList(ParameterDef group) => new ParameterList(new[] { group });

        public bool ContainsKey(string key) => _parameters.ContainsKey(key);

        public bool TryGetValue(string key, out ParameterDef value) => _parameters.TryGetValue(key, out value);

        public ParameterDef this[string key] => _parameters[key];
        public ParameterDef this[int index] => _parameterList[index];

        public IEnumerable<string> Keys => _parameters.Keys;

        public IEnumerable<ParameterDef> Values => _parameters.Values;

        /// <summary>
        /// Enumerating as definitions follows the list's order, while the public enumerator yields
        /// ID and definition pairs from the dictionary.
        /// </summary>
        IEnumerator<ParameterDef> IEnumerable<ParameterDef>.GetEnumerator() => _parameterList.GetEnumerator();
        public IEnumerator<KeyValuePair<string, ParameterDef>> GetEnumerator() => _parameters.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _parameterList.GetEnumerator();

        /// <summary>
        /// Count comes from the dictionary, which holds the same entries as the list.
        /// </summary>
        public int Count => _parameters.Count;

        #region linq
        /// <summary>
        /// Because the class implements IEnumerable for two element types, LINQ extension calls on
        /// it cannot infer the element type. These instance methods pick the definition sequence
        /// explicitly, so the usual calls still compile.
        /// </summary>
        public IEnumerable<ParameterDef> Where(Func<ParameterDef, bool> predicate) => ((IEnumerable<ParameterDef>)this).Where(predicate);
        public IEnumerable<TResult> Select<TResult>(Func<ParameterDef, TResult> selector) => ((IEnumerable<ParameterDef>)this).Select(selector);
        public IEnumerable<TResult> SelectMany<TResult>(Func<ParameterDef, IEnumerable<TResult>> selector) => ((IEnumerable<ParameterDef>)this).SelectMany(selector);
        public IEnumerable<TResult> SelectMany<TResult>(Func<ParameterDef, int, IEnumerable<TResult>> selector) => ((IEnumerable<ParameterDef>)this).SelectMany(selector);
        public ParameterDef First() => ((IEnumerable<ParameterDef>)this).First();
        public ParameterDef First(Func<ParameterDef, bool> predicate) => ((IEnumerable<ParameterDef>)this).First(predicate);
        public ParameterDef FirstOrDefault() => ((IEnumerable<ParameterDef>)this).FirstOrDefault();
        /// <summary>
        /// The default applies when the sequence is empty or its first element is null.
        /// </summary>
        public ParameterDef FirstOrDefault(ParameterDef defaultValue) => ((IEnumerable<ParameterDef>)this).FirstOrDefault() ?? defaultValue;
        public ParameterDef FirstOrDefault(Func<ParameterDef, bool> predicate) => ((IEnumerable<ParameterDef>)this).FirstOrDefault(predicate);
        public ParameterDef FirstOrDefault(Func<ParameterDef, bool> predicate, ParameterDef defaultValue) => ((IEnumerable<ParameterDef>)this).FirstOrDefault(predicate) ?? defaultValue;
        public bool Any() => ((IEnumerable<ParameterDef>)this).Any();
        public bool Any(Func<ParameterDef, bool> predicate) => ((IEnumerable<ParameterDef>)this).Any(predicate);
        #endregion

        private class Converter : JsonConverter<ParameterList>
        {
            public override void WriteJson(JsonWriter writer, ParameterList value, JsonSerializer serializer)
            {
                if (value == null)
                {
                    serializer.Serialize(writer, null);
                    return;
                }

                var json = new JObject();
                if (value._parameters != null)
                {
                    foreach (var (id, definition) in value._parameters)
                    {
                        // The id is dropped because the dictionary key already carries it.
                        var jo = JObject.FromObject(definition);
                        jo.Remove("id");
                        json[id] = jo;
                    }
                }
                serializer.Serialize(writer, json);
            }

            public override ParameterList ReadJson(JsonReader reader, Type objectType, ParameterList existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                // Each definition's ID is its key, given back to it before it is read.
                var read = serializer.Deserialize<Dictionary<string, JObject>>(reader);
                // A JSON null gives a null list.
                return read == null ? null : new ParameterList(read.ToDictionary(kv => kv.Key, kv => { kv.Value["id"] = kv.Key; return kv.Value.ToObject<ParameterDef>(serializer); }));
            }
        }
    }
}
