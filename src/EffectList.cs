/*
 * Holds effects keyed by ID, backed by a ConcurrentDictionary unless a subclass overrides Effects.
 * Building from a sequence keeps the first effect for each ID and logs every later duplicate,
 * while Add, the indexer and AddRange overwrite silently. Plain enumeration yields effects, and
 * the key/value pairs are reached through the IDictionary interface. The nested converter reads
 * and writes a JSON array of effects, so keys are rebuilt from each effect's ID on load.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroTia.Common
{
  [JsonConverter(typeof(Converter))]
  public class EffectList : IEnumerable<Effect>, IDictionary<string, Effect>
  {
    /// <summary>
    /// Keys use the dictionary's default comparer, which is ordinal and case-sensitive for a
    /// ConcurrentDictionary, unlike Effect.Equals.
    /// </summary>
    protected virtual IDictionary<string, Effect> Effects { get; } = new ConcurrentDictionary<string, Effect>();

    public EffectList() { }

    public EffectList(IEnumerable<Effect> effects)
    {
      // TryAdd keeps the first entry for an ID. For IDs "a", "b", "a", the list holds two effects
      // and reports one duplicate.
      foreach (var effect in effects)
        if (!Effects.TryAdd(effect.ID, effect))
        {
          const string msg = "Duplicate effect ID '{0}' found while initializing EffectList. Subsequent duplicates will be ignored.";
          var err = String.Format(msg, effect.ID);

          Log.Error(err);
          // Besides the log line, the duplicate is posted as an error event tagged for reporting.
          Log.PostEvent(err, this, LogLevel.Error, Tags.Report);
        }
    }

    /// <summary>
    /// Both conversions return new snapshots of the values, in the dictionary's enumeration order.
    /// </summary>
    public static implicit operator Effect[](EffectList effectList) => effectList.Effects.Values.ToArray();
    public static implicit operator List<Effect>(EffectList effectList) => effectList.Effects.Values.ToList();

    /// <summary>
    /// These pass through the constructor, so duplicate IDs are dropped and reported.
    /// </summary>
    public static implicit operator EffectList(Effect[] effectList) => new EffectList(effectList);
    public static implicit operator EffectList(List<Effect> effectList) => new EffectList(effectList);

    #region Keyed Interface Implementations

    /// <summary>
    /// Pair enumeration is reachable only through the IDictionary interface, while the public
    /// enumerator yields bare effects.
    /// </summary>
    IEnumerator<KeyValuePair<string, Effect>> IEnumerable<KeyValuePair<string, Effect>>.GetEnumerator() => Effects.GetEnumerator();
    public IEnumerator<Effect> GetEnumerator() => Effects.Values.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => Effects.Values.GetEnumerator();

    public int Count => Effects.Count;
    public bool IsReadOnly => false;

    public bool ContainsKey(string key) => Effects.ContainsKey(key);
    public bool Contains(KeyValuePair<string, Effect> effect) => Effects.Contains(effect);
    /// <summary>
    /// Checks only that the ID is present, not that the stored instance is this one.
    /// </summary>
    public bool Contains(Effect effect) => Effects.ContainsKey(effect.ID);

    /// <summary>
    /// Replaces an existing entry instead of throwing. The key may differ from the effect's own ID.
    /// </summary>
    public void Add(string key, Effect value) => Effects[key] = value;
    public void Add(KeyValuePair<string, Effect> effect) => Effects[effect.Key] = effect.Value;
    public void Add(Effect effect) => Effects[effect.ID] = effect;

    public bool Remove(string key) => Effects.Remove(key);
    /// <summary>
    /// Removes the entry only when the stored value equals the given one, which for effects means a
    /// matching ID.
    /// </summary>
    public bool Remove(KeyValuePair<string, Effect> effect) => Effects.Remove(effect);
    public bool Remove(Effect effect) => Effects.Remove(effect.ID);

    public void Clear() => Effects.Clear();

    public void CopyTo(KeyValuePair<string, Effect>[] array, int arrayIndex) => Effects.CopyTo(array, arrayIndex);

    public bool TryGetValue(string key, [MaybeNullWhen(false)] out Effect value) => Effects.TryGetValue(key, out value);
    /// <summary>
    /// Looks up a request by its EffectID.
    /// </summary>
    public bool TryGetValue(EffectRequest key, [MaybeNullWhen(false)] out Effect value) => Effects.TryGetValue(key.EffectID, out value);

    /// <summary>
    /// Reading a missing key throws KeyNotFoundException; use TryGetValue to avoid it.
    /// </summary>
    public Effect this[string key] { get => Effects[key]; set => Effects[key] = value; }
    public Effect this[EffectRequest key] => Effects[key.EffectID];

    /// <summary>
    /// Effects with a null Category never match.
    /// </summary>
    public IEnumerable<Effect> GetCategory(string groupID) => Effects.Values.Where(e => e.Category?.Contains(groupID) ?? false);
    public IEnumerable<Effect> GetGroup(string groupID) => Effects.Values.Where(e => e.Group?.Contains(groupID) ?? false);

    /// <summary>
    /// The public view is a read-only sequence, while the interface view returns the dictionary's
    /// key collection.
    /// </summary>
    public IEnumerable<string> Keys => Effects.Keys;
    ICollection<string> IDictionary<string, Effect>.Keys => Effects.Keys;

    public IEnumerable<Effect> Values => Effects.Values;
    ICollection<Effect> IDictionary<string, Effect>.Values => Effects.Values;

    public void AddRange(IEnumerable<Effect> values)
    {
      // Later effects with the same ID replace earlier ones, with no duplicate report.
      foreach (var effect in values) Effects[effect.ID] = effect;
    }

    #endregion

    #region LINQ-Like API

    /// <inheritdoc cref="Enumerable.Where{TSource}(IEnumerable{TSource}, Func{TSource, bool})"/>
    public IEnumerable<Effect> Where(Func<Effect, bool> predicate) => this.Where<Effect>(predicate);

    /// <inheritdoc cref="Enumerable.Select{TSource, TResult}(IEnumerable{TSource}, Func{TSource, TResult})"/>
    public IEnumerable<TResult> Select<TResult>(Func<Effect, TResult> selector) => this.Select<Effect, TResult>(selector);

    /// <inheritdoc cref="Enumerable.SelectMany{TSource, TResult}(IEnumerable{TSource}, Func{TSource, IEnumerable{TResult}})"/>
    public IEnumerable<TResult> SelectMany<TResult>(Func<Effect, IEnumerable<TResult>> selector) => this.SelectMany<Effect, TResult>(selector);

    /// <inheritdoc cref="Enumerable.SelectMany{TSource, TResult}(IEnumerable{TSource}, Func{TSource, int, IEnumerable{TResult}})"/>
    public IEnumerable<TResult> SelectMany<TResult>(Func<Effect, int, IEnumerable<TResult>> selector) => this.SelectMany<Effect, TResult>(selector);

    /// <inheritdoc cref="Enumerable.First{TSource}(IEnumerable{TSource})"/>
    public Effect First() => this.First<Effect>();

    /// <inheritdoc cref="Enumerable.First{TSource}(IEnumerable{TSource}, Func{TSource, bool})"/>
    public Effect First(Func<Effect, bool> predicate) => this.First<Effect>(predicate);

    /// <inheritdoc cref="Enumerable.FirstOrDefault{TSource}(IEnumerable{TSource})"/>
    public Effect? FirstOrDefault() => this.FirstOrDefault<Effect>();

    /// <inheritdoc cref="Enumerable.FirstOrDefault{TSource}(IEnumerable{TSource})"/>
    public Effect FirstOrDefault(Effect defaultValue) => this.FirstOrDefault<Effect>() ?? defaultValue;

    /// <inheritdoc cref="Enumerable.FirstOrDefault{TSource}(IEnumerable{TSource},Func{TSource,bool})"/>
    public Effect? FirstOrDefault(Func<Effect, bool> predicate) => this.FirstOrDefault<Effect>(predicate);

    /// <inheritdoc cref="Enumerable.FirstOrDefault{TSource}(IEnumerable{TSource},Func{TSource,bool})"/>
    public Effect FirstOrDefault(Func<Effect, bool> predicate, Effect defaultValue) => this.FirstOrDefault<Effect>(predicate) ?? defaultValue;

    /// <inheritdoc cref="Enumerable.Any{TSource}(IEnumerable{TSource})"/>
    public bool Any() => this.Any<Effect>();

    /// <inheritdoc cref="Enumerable.Any{TSource}(IEnumerable{TSource}, Func{TSource, bool})"/>
    public bool Any(Func<Effect, bool> predicate) => this.Any<Effect>(predicate);

    #endregion

    private class Converter : JsonConverter<EffectList>
    {
      public override EffectList ReadJson(JsonReader reader, Type objectType, EffectList existingValue, bool hasExistingValue, JsonSerializer serializer)
      {
        // A JSON null gives a null list rather than an empty one.
        if (reader.TokenType == JsonToken.Null)
          return null;
        var load = JArray.Load(reader);
        // Each element is read through Effect's own converter, and a null result becomes an empty
        // list. Duplicates are reported by the constructor.
        return new EffectList(load.ToObject<List<Effect>>(serializer) ?? new List<Effect>());
      }

      public override void WriteJson(JsonWriter writer, EffectList value, JsonSerializer serializer)
      {
        if (value == null) writer.WriteNull();
        else JArray.FromObject(value.Effects.Values, serializer).WriteTo(writer);
      }
    }
  }
}
