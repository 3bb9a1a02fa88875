using System;
using Newtonsoft.Json;
using PriroTia.Common.Converters;

namespace PriroTia.Common
{
    /// <summary>
    /// A reply carrying one value read under a key, and when it was read.
    /// </summary>
    [Serializable]
    public class DataResponse : ResponseBlock
    {
        [JsonProperty(PropertyName = "key")]
        public string Key;
        [JsonProperty(PropertyName = "value")]
        public object Value;
        [JsonProperty(PropertyName = "stamp"), JsonConverter(typeof(UnixTimestampConverter))]
        public DateTimeOffset Stamp = DateTimeOffset.UtcNow;

        public DataResponse(string key, object value) : base(BlockType.DataResponse)
        {
            Key = key;
            Value = value;
        }
    }
}
