namespace PriroTia.Common
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using PriroTia.Common.Converters;

    /// <summary>
    /// Represents the orderliness scale of effects.
    /// Used to categorize effects from completely chaotic to completely controlled.
    /// Higher values (positive) are more controlled, lower values (negative) are more chaotic.
    /// </summary>
    [JsonConverter(typeof(CamelCaseStringEnumConverter<Orderliness>))]
    public enum Orderliness
    {
        /// <summary>
        /// Same mirrored scale as Morality; gaps between steps mean a cast integer like 20 matches
        /// no named member.
        /// </summary>
        ExtremelyChaotic = -90,
        VeryChaotic = -60,
        Chaotic = -30,
        SlightlyChaotic = -10,
        Neutral = 0,
        SlightlyControlled = 10,
        Controlled = 30,
        VeryControlled = 60,
        ExtremelyControlled = 90,
    }
}
