/*
 * Holds a described set of named UI setting entries that can be serialized to and from JSON.
 * Entries from another settings object or dictionary are merged in by key, and OnMerged listeners
 * are notified afterwards on a background task.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PriroTia.Common
{
    [Serializable]
    [Obfuscation(Exclude = false, Feature = "-rename")]
    public class UISettings
    {
        /// <summary>
        /// Starts with an empty dictionary, so Merge can add entries at once.
        /// </summary>
        public UISettings()
        {
            Description = null;
            Entries = new Dictionary<string, UISettingsEntry>();
        }

        [JsonConstructor]
        public UISettings(string description, Dictionary<string, UISettingsEntry> entries)
        {
            Description = description;
            Entries = entries;
        }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; }

        [JsonProperty(PropertyName = "entries")]
        public Dictionary<string, UISettingsEntry> Entries { get; }

        public event Action OnMerged;

        public void Merge(UISettings uiSettings, bool allowNewEntries = true)
            => Merge(uiSettings.Entries, allowNewEntries);

        /// <summary>
        /// Incoming entries replace whole entries with the same key. With allowNewEntries false,
        /// only keys already present are overwritten and unknown keys are dropped.
        /// </summary>
        public void Merge(Dictionary<string, UISettingsEntry> entries, bool allowNewEntries = true)
        {
            foreach (KeyValuePair<string, UISettingsEntry> kv in entries)
                if (allowNewEntries || Entries.ContainsKey(kv.Key))
                    Entries[kv.Key] = kv.Value;

            // Handlers run on a task, so Merge returns before they finish; any exception they
            // throw is only logged at debug level.
            Task.Factory.StartNew(() => {
                try { OnMerged?.Invoke(); }
                catch (Exception e) { Log.Debug(e); }
            });
        }
    }

    [Serializable]
    [Obfuscation(Exclude = false, Feature = "-rename")]
    public class UISettingsEntry
    {
        public string name;
        public string safeName;
        public string description;
        /// <summary>
        /// Serialized by name, such as "percentSlider", not as a number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ValueType valueType;
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public UIType uiType;
        public string[] range;
        public string value;

        public enum UIType
        {
            rangeSlider,
            percentSlider,
            textField,
            numericTextField,
        }

        public enum ValueType
        {
            /// <summary>
            /// The @ prefixes let keyword names be used, so the serialized values are "string",
            /// "integer" and "float".
            /// </summary>
            @string, integer, @float
        }
    }
}
