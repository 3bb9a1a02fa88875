namespace PriroTia.Common
{
    using System.ComponentModel;
    using Newtonsoft.Json;
    using PriroTia.Common.Converters;

    /// <summary>
    /// System that generated an error or failure response during command processing.
    /// </summary>
    [JsonConverter(typeof(CamelCaseStringEnumConverter<ErrorSource>))]
    public enum ErrorSource
    {
        Unknown,
        Connector,
        /// <summary>
        /// Description supplies spaced display text. Numbers are implicit positions, so add new
        /// members only at the end.
        /// </summary>
        [Description("Pack Core")]
        PackCore,
        [Description("Game Pack")]
        GamePack,
        Game,
        RPC,
        Session,
        User,
        External
    }
}
