namespace PriroTia.Common
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using PriroTia.Common.Converters;

    /// <summary>
    /// Represents the moral alignment scale of effects.
    /// Used to categorize effects as helpful, neutral, or harmful to the player.
    /// Higher values (positive) are more helpful, lower values (negative) are more harmful.
    /// </summary>
    [JsonConverter(typeof(CamelCaseStringEnumConverter<Morality>))]
    public enum Morality
    {
        /// <summary>
        /// Steps mirror around zero, so negating a value gives its opposite, e.g. Harmful -30
        /// becomes Helpful 30.
        /// </summary>
        ExtremelyHarmful = -90,
        VeryHarmful = -60,
        Harmful = -30,
        SlightlyHarmful = -10,
        Neutral = 0,
        SlightlyHelpful = 10,
        Helpful = 30,
        VeryHelpful = 60,
        ExtremelyHelpful = 90,
    }
}
