/*
 * Describes an effect read from JSON, covering its ID, names, quantity, timing, grouping, queue
 * limits, cooldowns, retry rules and alignment, each mapped to a JSON key. Reading goes through
 * the nested Converter. It accepts "effectID" when "id" is absent, and it keeps whatever Populate
 * managed to set if populating throws. Equality and hashing look only at ID, compared
 * case-insensitively with the invariant culture. Display text comes from GetDisplayName, which
 * removes any parenthesised duration already in the name and appends one built from Duration;
 * DisplayName caches the first result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PriroTia.Common.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common
{
  [Serializable]
  [JsonConverter(typeof(Converter))]
  public class Effect : IEquatable<Effect>
  {
    /// <summary>
    /// Matches a number in parentheses followed by a unit word, such as "(30 seconds)", "(5min)" or
    /// "( 2 m )". Group 1 captures the digits and group 2 the unit.
    /// </summary>
    private const string DURATION_S = @"\(\s*(\d+)\s*(seconds?|minutes?|secs?|mins?|m|s)\s*\)";
    public static readonly Regex DURATION = new Regex(DURATION_S);
    /// <summary>
    /// Uses the same pattern as DURATION but ignores case, so "(5 Minutes)" is stripped here even
    /// though DURATION would not match it.
    /// </summary>
    private static readonly Regex SANITIZE = new Regex(DURATION.ToString(), RegexOptions.IgnoreCase);
    /// <summary>
    /// The threshold in GetDisplayName: durations at or above one minute are shown in minutes, and
    /// shorter positive ones in seconds.
    /// </summary>
    private static readonly SITimeSpan ONE_MINUTE = SITimeSpan.FromMinutes(1);

    [JsonProperty(PropertyName = "id")]
    public string ID;
    [JsonProperty(PropertyName = "name")]
    public string Name;
    [JsonProperty(PropertyName = "sortName")]
    public string SortName;
    /// <summary>
    /// Starts at one, so HasQuantity is false until a different range is set or read.
    /// </summary>
    [JsonProperty(PropertyName = "quantity")]
    public QuantityRange Quantity = 1;
    /// <summary>
    /// Not read from JSON, so it stays 0 unless code sets it.
    /// </summary>
    [JsonIgnore]
    public uint DefaultQuantity;
    [JsonProperty(PropertyName = "duration")]
    public SITimeSpan? Duration;
    [JsonProperty(PropertyName = "isDurationEditable")]
    public bool IsDurationEditable = true;
    [JsonProperty(PropertyName = "description")]
    public string Description;
    [JsonProperty(PropertyName = "note")]
    public string Note;
    [JsonProperty(PropertyName = "startMessage")]
    public string StartMessage;
    [JsonProperty(PropertyName = "endMessage")]
    public string EndMessage;
    [JsonProperty(PropertyName = "category")]
    public EffectGrouping Category;
    [JsonProperty(PropertyName = "group")]
    public EffectGrouping Group;
    [JsonProperty(PropertyName = "tags")]
    public List<string> Tags;
    [JsonProperty(PropertyName = "metadata")]
    public List<string> Metadata;
    [JsonProperty(PropertyName = "incompatibleConnectors")]
    public List<Connector> IncompatibleConnectors;

    [JsonProperty(PropertyName = "image")]
    public string Image;
    [JsonProperty(PropertyName = "queueWarning")]
    public uint? QueueWarning;
    [JsonProperty(PropertyName = "queueMax")]
    public uint? QueueMax;
    [JsonProperty(PropertyName = "viewerCooldown")]
    public SITimeSpan? ViewerCooldown;
    [JsonProperty(PropertyName = "sessionCooldown")]
    public SITimeSpan? SessionCooldown;
    [JsonProperty(PropertyName = "price")]
    public uint Price;
    [JsonProperty(PropertyName = "kind")]
    public EffectKind Kind;
    [JsonProperty(PropertyName = "parameters")]
    public ParameterList Parameters;
    [JsonProperty(PropertyName = "responseTimeout")]
    public SITimeSpan? ResponseTimeout;
    [JsonProperty(PropertyName = "retryMaxAttempts")]
    public uint? RetryMaxAttempts;
    [JsonProperty(PropertyName = "retryMaxTime")]
    public SITimeSpan? RetryMaxTime;
    [JsonProperty(PropertyName = "retryInterval")]
    public NonNumericRange<SITimeSpan>? RetryInterval;
    [JsonProperty(PropertyName = "errorOverride")]
    public string ErrorOverride;
    [JsonProperty(PropertyName = "inactive")]
    public bool Inactive;
    /// <summary>
    /// The C# name differs from its JSON key "hidden".
    /// </summary>
    [JsonProperty(PropertyName = "hidden")]
    public bool Disabled;
    [JsonProperty(PropertyName = "alignment")]
    public Alignment? Alignment;
    [JsonProperty(PropertyName = "noPooling")]
    public bool? NoPooling;

    [JsonIgnore, Obsolete("Use the Alignment.Morality field instead.")]
    public EnumWrapper<Morality> Morality
    {
      // Falls back to Neutral when no Alignment is set.
      get => Alignment?.Morality ?? PriroTia.Common.Morality.Neutral;
      set
      {
        // With an existing Alignment, the new morality is combined into it through Alignment's +
        // operator; otherwise a new Alignment is made by conversion.
        if (Alignment.HasValue) Alignment += (Morality)value;
        else Alignment = (Alignment)value;
      }
    }

    [JsonProperty(PropertyName = "scaleGroups")]
    public EffectGrouping ScaleGroups;
    [JsonProperty(PropertyName = "scaleFactor")]
    public float ScaleFactor { get; set; }
    [JsonProperty(PropertyName = "scaleDecayTime")]
    public SITimeSpan ScaleDecayTime { get; set; }

    [JsonIgnore]
    public bool HasQuantity => !Quantity.IsOne;
    [JsonIgnore]
    public bool HasDuration => Duration.HasValue && Duration.Value != SITimeSpan.Zero;

    /// <summary>
    /// Used by the converter, which fills the fields afterwards.
    /// </summary>
    [JsonConstructor]
    internal Effect() { }

    public Effect(string name, string id)
    {
      Name = name;
      ID = id;
    }

    [Obsolete("Bid wars are not supported in PriroTia 2.0. This constructor may be removed in the future.")]
    public Effect(string name, string id, EffectKind kind) : this(name, id) => Kind = kind;

    /// <summary>
    /// Appends the quantity in brackets only when it is not exactly one.
    /// </summary>
    public override string ToString() => Name + (!Quantity.IsOne ? $" [{Quantity}]" : String.Empty);

    [return: NotNullIfNotNull("input")]
    public static string SanitizeID(string input)
    {
      // Null, empty and whitespace-only input all give "_", so the result is never null.
      if (String.IsNullOrWhiteSpace(input)) return "_";

      // Strips characters that are neither word characters nor whitespace, then turns underscores
      // into spaces and splits on them. For example, "Give 10 Coins!" becomes ["Give", "10",
      // "Coins"].
      var items = Regex.Replace(Regex.Replace(input, @"[^\w\s]", ""), "_", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

      // Input made only of punctuation, such as "!!!", leaves no items.
      if (items.Length == 0) return "_";

      var sb = new StringBuilder();
      // Builds camel case: the first word is lower-cased and every later word is title-cased.
      // "Give 10 Coins" gives "give10Coins".
      sb.Append(items[0].ToLower());
      for (int i = 1; i < items.Length; i++)
        sb.Append(CultureInfo.InvariantCulture.TextInfo.ToTitleCase(items[i].ToLower()));

      var id = sb.ToString();
      // Prefixes identifiers that start with a digit, so "2x_speed" becomes "2xSpeed" and then
      // "_2xSpeed".
      if (char.IsDigit(id[0])) id = $"_{id}";

      return id;
    }
    /// <summary>
    /// Joins the parameter names with '/' inside parentheses, as in "Spawn (Red/Large)". The space
    /// after Name is added even when there are no parameters.
    /// </summary>
    public string ResolveName(IEnumerable<IParameterValue> parameters) => Name + " " + (parameters.Any() ? '(' + string.Join('/', parameters.Select(p => p.Name)) + ')' : string.Empty);

    [return: NotNullIfNotNull("name")]
    public static string GetDisplayName(string name, SITimeSpan? duration)
    {
      // Blank names give an empty string, so a non-null name never yields null.
      if (String.IsNullOrWhiteSpace(name)) return string.Empty;
      if (!duration.HasValue) return name;

      if (duration >= ONE_MINUTE)
      {
        // Formats minutes to one decimal place and drops a trailing ".0". For example, 90 s gives
        // "1.5" and 60 s gives "1.0", then "1", which selects the singular "minute" below.
        var num = duration.Value.TotalMinutes.ToString("F1", CultureInfo.InvariantCulture).Replace(".0", string.Empty);
        num = $"({num} minute{(String.Equals(num, "1") ? string.Empty : "s")})";

        // Any duration already written in the name is removed first, so "Freeze (2m)" with 90 s
        // becomes "Freeze (1.5 minutes)".
        return SANITIZE.Replace(name, string.Empty).Trim() + ' ' + num;
      }
      else if (duration > SITimeSpan.Zero)
      {
        // Rounds to whole seconds, so 0.4 s shows as "(0 seconds)". Values here are under a
        // minute, so no group separator appears.
        var num = duration.Value.TotalSeconds.ToString("N0", CultureInfo.InvariantCulture);
        num = $"({num} second{(String.Equals(num, "1") ? string.Empty : "s")})";

        return SANITIZE.Replace(name, string.Empty).Trim() + ' ' + num;
      }
      else return SANITIZE.Replace(name, string.Empty).Trim();
    }

    /// <summary>
    /// Filled on the first read of DisplayName. Later changes to Name or Duration do not refresh
    /// it.
    /// </summary>
    [MaybeNull]
    private string displayNameCache = null;
    public string DisplayName => displayNameCache ??= GetDisplayName(Name, Duration);

    public bool Equals(Effect other)
    {
      if (other is null) return false;
      if (ReferenceEquals(this, other)) return true;

      // IDs that differ only in letter case are treated as the same effect.
      return String.Equals(ID, other.ID, StringComparison.InvariantCultureIgnoreCase);
    }
    public override bool Equals(object obj)
    {
      if (obj is null) return false;
      if (ReferenceEquals(this, obj)) return true;

      // Requires the exact Effect type, so an instance of a subclass never equals an Effect
      // through this overload.
      if (obj.GetType() != typeof(Effect)) return false;
      return Equals((Effect)obj);
    }
    /// <summary>
    /// Hashes with the same case-insensitive comparer that Equals uses, so equal effects share a
    /// hash code.
    /// </summary>
    public override int GetHashCode() => ID == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(ID);

    private class Converter : JsonConverter<Effect>
    {
      public override bool CanWrite => false;

      public override Effect ReadJson(JsonReader reader, Type objectType, Effect existingValue, bool hasExistingValue, JsonSerializer serializer)
      {
        var load = JObject.Load(reader);
        // Accepts the alternate key "effectID" only when "id" is missing.
        if (load["id"] is null && load["effectID"] is JToken eID)
          load["id"] = eID;

        var effect = new Effect();
        try
        {
          // Fills the new Effect in place, so fields set before any failure are kept.
          serializer.Populate(load.CreateReader(), effect);
        }
        catch (Exception ex)
        {
          // Restores ID from the JSON after a failure, or sets it to an empty string. The partly
          // filled effect is then logged and returned instead of the error being rethrown.
          effect.ID = load["id"]?.Value<string>() ?? string.Empty;
          Log.Error(ex, "Incomplete effect deserialization, attempting recovery. (WHEN REPORTING, PLEASE INCLUDE THE RPC REQUEST THAT PRODUCED THIS ERROR!)");
        }

        return effect;
      }

      public override void WriteJson(JsonWriter writer, Effect value, JsonSerializer serializer)
      {
        // Json.NET does not call this while CanWrite is false.
        throw new NotSupportedException();
      }
    }
  }
}
