/*
 * Describes a game identified by ID, with a name, a path read through GamePathConverter, a guide
 * number, a connector and a hidden state. The "connector" key is written even when it holds its
 * default value. Equality and hashing compare ID with ordinal, case-sensitive string comparison.
 * Only the JSON constructor sets Hidden, which defaults to Public.
 */
using System;
using PriroTia.Common.Converters;
using Newtonsoft.Json;

namespace PriroTia.Common
{
  [Serializable]
  public class Game : IEquatable<Game>
  {
    [JsonProperty(PropertyName = "id")]
    public string ID;
    [JsonProperty(PropertyName = "name")]
    public string Name;
    [JsonProperty(PropertyName = "path")]
    [JsonConverter(typeof(GamePathConverter))]
    public string Path;
    [JsonProperty(PropertyName = "guide")]
    public uint Guide;
    [JsonProperty(PropertyName = "connector", DefaultValueHandling = DefaultValueHandling.Include)]
    public Connector Connector;
    [JsonProperty(PropertyName = "hidden")]
    public HiddenState Hidden;

    public Game(string name, string id) : this(name, id, string.Empty, 0, 0) { }
    public Game(string name, string id, string path, Connector connector) : this(name, id, path, 0, connector) { }

    public Game(string name, string id, string path, uint guide, Connector connector)
    {
      ID = id;
      Name = name;
      Path = path;
      Guide = guide;
      Connector = connector;
    }

    [JsonConstructor]
    public Game(string name, string id, string path, uint guide, Connector connector, HiddenState hidden = HiddenState.Public)
    {
      Name = name;
      ID = id;
      Path = path;
      Guide = guide;
      Connector = connector;
      Hidden = hidden;
    }

    public override string ToString() => $"{Name} [{ID}]";
    public bool Equals(Game other) => String.Equals(ID, other?.ID);

    public override bool Equals(object obj)
    {
      if (obj is null) return false;
      if (ReferenceEquals(this, obj)) return true;

      // Unlike Effect, this compares against the runtime type, so two instances of the same
      // subclass can be equal.
      if (obj.GetType() != GetType()) return false;
      return Equals((Game)obj);
    }

    public override int GetHashCode() => ID?.GetHashCode() ?? 0;

    /// <summary>
    /// Remote uses the byte's maximum value, 255, apart from the small sequential states.
    /// </summary>
    public enum HiddenState : byte
    {
      Public = 0,
      Hidden = 1,
      EarlyAccess = 2,
      Remote = byte.MaxValue,
    }
  }
}
