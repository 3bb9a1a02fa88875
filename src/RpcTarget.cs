namespace PriroTia.Common
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using PriroTia.Common.Converters;

    /// <summary>
    /// Flags indicating which components should receive Remote Procedure Call (RPC) messages.
    /// </summary>
    [Flags]
    [JsonConverter(typeof(CamelCaseStringEnumConverter<RpcTarget>))]
    public enum RpcTarget
    {
        /// <summary>
        /// Each target is its own bit, so Game | Pack (0x03) addresses both.
        /// </summary>
        Game = 0x01,
        Pack = 0x02,
        Native = 0x04,
        Client = 0x08,
        Server = 0x10,
    }
}
