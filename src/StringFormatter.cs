/*
 * Fills a template of named placeholders such as {name} or {count:N0} by rewriting each known name
 * into the positional index string.Format expects, then formats with the added values in insertion
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PriroTia.Common;

public class StringFormatter
{
    /// <summary>
    /// Keys must look like identifiers, while the placeholder pattern below accepts any text up to
    /// a colon or closing brace.
    /// </summary>
    private static readonly Regex VARIABLE_NAME = new Regex("^[a-zA-Z_][a-zA-Z0-9_]*$");
    private static readonly Regex REPLACEMENT = new Regex("{(?<key>[^:}]+)(?::(?<format>[^}]+))?}");

    public string Template { get; }
    public IReadOnlyList<KeyValuePair<string, object>> Parameters => _parameters;

    private readonly List<KeyValuePair<string, object>> _parameters = new();

    public StringFormatter(string template)
    {
        Template = template;
    }

    public void Add(string key, object val)
    {
        if (!VARIABLE_NAME.IsMatch(key)) throw new ArgumentException("The specified key was not a valid variable name.", nameof(key));
        // Keys compare case-sensitively, so "Name" and "name" may both be added.
        if (_parameters.Any(k => string.Equals(k.Key, key))) throw new ArgumentException("The specified key already exists.", nameof(key));
        _parameters.Add(new KeyValuePair<string, object>(key, val));
    }

    public bool TryAdd(string key, object val)
    {
        if (!VARIABLE_NAME.IsMatch(key)) throw new ArgumentException("The specified key was not a valid variable name.", nameof(key));
        // Unlike Add, a duplicate only returns false, but an invalid name still throws.
        if (_parameters.Any(k => string.Equals(k.Key, key))) return false;
        _parameters.Add(new KeyValuePair<string, object>(key, val));
        return true;
    }

    public void Add(ICollection<KeyValuePair<string, object>> values)
    {
        // Adds in order and stops at the first bad key, leaving the pairs before it added.
        foreach (var kv in values)
            Add(kv.Key, kv.Value);
    }

    public bool TryAdd(ICollection<KeyValuePair<string, object>> values)
    {
        var result = true;
        foreach (var kv in values)
            result &= TryAdd(kv.Key, kv.Value);
        return result;
    }

    public override string ToString()
    {
        return string.Format(REPLACEMENT.Replace(Template, m =>
        {
            var key = m.Groups["key"].Value;
            var format = m.Groups["format"].Value;

            var value = _parameters.FirstOrDefault(p => string.Equals(p.Key, key));
            // A placeholder whose key was never added stays in the text exactly as written.
            if (value.Key == null) return m.Value;

            // The number written must be the key's position in the value array built below in
            // insertion order. With name added first, {name:X} becomes {0:X}.
            return $"{{{_parameters.IndexOfKey(key)}:{format}}}";
        }), _parameters.Select(p => p.Value).ToArray());
    }

    public static implicit operator string(StringFormatter formatter) => formatter.ToString();
}
