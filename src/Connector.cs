/*
 * Lists connector kinds as a plain int enum. Newtonsoft's StringEnumConverter reads and writes
 * them in JSON by member name, exactly as spelled, while their numeric values follow declaration
 * order.
 */
namespace PriroTia.Common
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Enumeration of all supported emulator and platform connectors.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum Connector
    {
        /// <summary>
        /// Numbered from zero in order, so inserting a member shifts every later value.
        /// </summary>
        Bizhawk,
        Cemu,
        CompactInject,
        Dolphin,
        EmulatorInject,
        EverDriveN8Pro,
        Failure,
        File,
        GBLink,
        Gecko,
        Inject,
        IRCClient,
        IRCServer,
        Lua,
        NamedPipeClient,
        NamedPipeDuplex,
        NamedPipeServer,
        Null,
        PCSX2,
        Pipeline,
        RCON,
        REST,
        sd2snes,
        /// <summary>
        /// JSON keeps this name lowercase as declared, since this converter does no camel-casing.
        /// </summary>
        SimpleTCPClient,
        SimpleTCPServer,
        SimpleWebsocketClient,
        SimpleWebsocketServer,
        Success
    }
}
