namespace PriroTia.Common
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using PriroTia.Common.Converters;

    /// <summary>
    /// Enumeration of effect identifier types.
    /// </summary>
    [JsonConverter(typeof(CamelCaseStringEnumConverter<IdentifierType>))]
    public enum IdentifierType
    {
        /// <summary>
        /// Says whether an identifier names a single effect, a group or a category.
        /// </summary>
        Effect,
        Group,
        Category,
    }
}
