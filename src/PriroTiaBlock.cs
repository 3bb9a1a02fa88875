using System;
using Newtonsoft.Json;

namespace PriroTia.Common
{
    /// <summary>
    /// The base of every protocol block: its type and an ID of its own, fresh for each new block.
    /// </summary>
    [Serializable]
    public abstract class PriroTiaBlock
    {
        [JsonProperty(PropertyName = "type")]
        public readonly BlockType Type;
        [JsonProperty(PropertyName = "id")]
        public Guid ID { get; set; } = IDSource();

        protected PriroTiaBlock(BlockType type) => Type = type;

        /// <summary>
        /// Gives a new block ID; follow-ups take theirs from here too.
        /// </summary>
        protected static Guid IDSource() => Guid.NewGuid();
    }
}
