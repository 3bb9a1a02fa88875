namespace PriroTia.Common
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using PriroTia.Common.Converters;

    /// <summary>
    /// Extends IDisposable, so whoever creates a pack must dispose it after use.
    /// </summary>
    public interface IEffectPack : IDisposable
    {
        /// <summary>
        /// The game associated with this effect pack.  Can be <see langword="null" />.
        /// </summary>
        Game Game { get; }

        /// <summary>
        /// Each entry pairs a display name with its handler; a list keeps their order and allows
        /// duplicate names.
        /// </summary>
        List<(string Name, Action Handler)> MenuActions { get; }

        UISettings UISettings { get; }

        EffectList Effects { get; }

        EffectList ConnectorEffects { get; }

        IEnumerable<Effect> SupportedEffects { get; }

        IEnumerable<Effect> UnsupportedEffects { get; }

        SITimeSpan GlobalMinimumDelay { get; set; }

        /// <summary>
        /// Reports the capabilities of an effect pack to the client.
        /// </summary>
        void ReportCapabilities();

        /// <summary>
        /// Checks to see if certain requirements have been met to allow the effect pack to function.
        /// </summary>
        /// <param name="message">An optional message describing the non-success result.</param>
        /// <returns>A result</returns>
        PrecheckResult Precheck(out string message);

        /// <summary>
        /// Processes an effect request.
        /// </summary>
        /// <param name="request">An effect request.</param>
        void ProcessRequest(IEffectPackProcessable request);

        /// <summary>
        /// Stops all running effects.
        /// </summary>
        /// <returns><see langword="true" /> if all effects stopped cleanly; otherwise, <see langword="false" />.</returns>
        bool StopAllEffects();

        /// <summary>
        /// Default metadata for the game.
        /// </summary>
        IDictionary<string, object> MetadataDefaults { get; }

        /// <summary>
        /// The payload is a sequence of key-value pairs, the same shape as MetadataDefaults.
        /// </summary>
        event Action<IEnumerable<KeyValuePair<string, object>>> MetadataChanged;

        Task<string> InterpolateText(string message);

        /// <summary>
        /// Success is the first member, so an unassigned default(PrecheckResult) reads as success.
        /// </summary>
        [Serializable]
        [JsonConverter(typeof(CamelCaseStringEnumConverter<PrecheckResult>))]
        public enum PrecheckResult
        {
            Success,
            ProcessNotFound,
            MultipleProcessesFound,
            ConflictingProcessesFound
        }
    }
}
