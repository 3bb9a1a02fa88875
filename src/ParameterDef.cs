/*
 * Describes one parameter and, when its type is Options, holds the choices that can be picked for
 * it, exposed read-only through IReadOnlyList. A nested Json.NET converter fixes the JSON form. It
 * writes id, name and type, and for Options only an "options" object keyed by each choice's ID,
 * holding that choice's name and a priority that is left out when zero. Reading reverses this and
 * builds the definition through the matching constructor, so a non-Options definition always comes
 * back with no items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common
{
    [JsonConverter(typeof(Converter))]
    public class ParameterDef : ParameterBase, IReadOnlyList<Parameter>
    {
        [JsonProperty(PropertyName = "options", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public readonly List<Parameter> Items;

        /// <summary>
        /// Items stays null here, so Count reads 0 and enumeration yields nothing.
        /// </summary>
        public ParameterDef(string name, string id, ParameterType type) : base(name, id, type)
        {
            Items = null;
        }

        /// <summary>
        /// The type is fixed to Options and the items are copied into a new list.
        /// </summary>
        public ParameterDef(string name, string id, params IEnumerable<Parameter> items) : base(name, id, ParameterType.Options)
        {
            Items = items.ToList();
        }

        /// <summary>
        /// A shared empty sequence lets enumeration succeed when Items is null.
        /// </summary>
        private static readonly IEnumerable<Parameter> EMPTY = System.Array.Empty<Parameter>();

        public IEnumerator<Parameter> GetEnumerator() => Items?.GetEnumerator() ?? EMPTY.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int Count => Items?.Count ?? 0;

        public Parameter this[int index]
        {
            get
            {
                // A null Items gives null here and is reported as an out-of-range index, as is a
                // null entry in the list.
                var retVal = Items?[index];
                if (retVal == null)
                    throw new System.ArgumentOutOfRangeException(nameof(index));
                return retVal;
            }
        }

        private class Converter : JsonConverter<ParameterDef>
        {
            public override void WriteJson(JsonWriter writer, ParameterDef value, JsonSerializer serializer)
            {
                if (value == null)
                {
                    serializer.Serialize(writer, null);
                    return;
                }

                var json = new JObject();
                json["id"] = value.ID;
                json["name"] = value.Name;
                json["type"] = JToken.FromObject(value.Type, serializer);

                if (value.Type == ParameterType.Options)
                {
                    var options = new JObject();
                    json["options"] = options;

                    foreach(Parameter v in value)
                    {
                        var jo = options[v.ID] = new JObject();
                        jo["name"] = v.Name;
                        // Example: a choice with priority 0 is written as just {"name": ...}, and
                        // reading maps the missing priority back to 0.
                        if (v.Priority != default)
                            jo["priority"] = v.Priority;
                    }
                }
                serializer.Serialize(writer, json);
            }

            public override ParameterDef ReadJson(JsonReader reader, System.Type objectType, ParameterDef existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                var json = JObject.Load(reader);

                string id = json.Value<string>("id");
                string name = json.Value<string>("name");
                var type = json["type"].ToObject<ParameterType>(serializer);
                if (type == ParameterType.Options)
                {
                    // A missing or non-object "options" value yields an empty list, and a missing
                    // priority reads as 0.
                    var items = (json["options"] as JObject)?.Properties().Select(p => new Parameter(p.Value.Value<string>("name"), p.Name) { Priority = p.Value.Value<int?>("priority") ?? 0 }).ToList() ?? new List<Parameter>();
                    return new ParameterDef(name, id, items);
                }

                return new ParameterDef(name, id, type);
            }
        }
    }
}
