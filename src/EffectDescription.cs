using System;
using Newtonsoft.Json;

namespace PriroTia.Common
{
    /// <summary>
    /// An item of a pack's menu, as it is saved in the pack's "menu" entry. Parent is the ID of
    /// the folder item that holds it, or null at the top.
    /// </summary>
    [Serializable]
    public class EffectDescription
    {
        [JsonProperty(PropertyName = "id")]
        public string ID;
        [JsonProperty(PropertyName = "name")]
        public string Name;
        [JsonProperty(PropertyName = "defaultName")]
        public string DefaultName;
        [JsonProperty(PropertyName = "description")]
        public string Description;
        [JsonProperty(PropertyName = "defaultDescription")]
        public string DefaultDescription;
        [JsonProperty(PropertyName = "parent")]
        public string Parent;
        [JsonProperty(PropertyName = "durational")]
        public bool Durational;
        [JsonProperty(PropertyName = "kind")]
        public ItemKind Kind;

        [JsonConstructor]
        public EffectDescription(string name, string id)
        {
            Name = name;
            ID = id;
        }
    }
}
