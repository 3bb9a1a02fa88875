namespace PriroTia.Common
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using PriroTia.Common.Converters;

    /// <summary>
    /// Represents the types of blocks used in the PriroTia protocol for communication between components.
    /// </summary>
    [JsonConverter(typeof(CamelCaseStringEnumConverter<BlockType>))]
    public enum BlockType : byte
    {
        /// <summary>
        /// High nibble groups related kinds: 0x1_ effects, 0x2_ data, 0xE_ session, 0xF_ control.
        /// Every value must fit the byte base type.
        /// </summary>
        EffectRequest = 0x10,
        EffectResponse = 0x11,
        EffectReport = 0x12,
        DataRequest = 0x20,
        DataResponse = 0x21,
        GenericEvent = 0x30,
        Rpc = 0x40,
        MenuLoad = 0xD1,
        GameSelection = 0xE1,
        SessionState = 0xE2,
        SessionAttach = 0xE3,
        ConnectorStatus = 0xE4,
        KeepAlive = 0xF0,
        Command = 0xF1,
        Shutdown = 0xFE
    }
}
