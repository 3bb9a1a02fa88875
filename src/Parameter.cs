/*
 * A named option with an ID and a priority; the priority is left out of JSON when it is 0, and
 * ToString gives the name.
 */
using System;
using Newtonsoft.Json;

namespace PriroTia.Common
{
  public class Parameter
  {
    [JsonProperty(PropertyName = "id")]
    public string ID;
    [JsonProperty(PropertyName = "name")]
    public string Name;
    [JsonProperty(PropertyName = "priority", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int Priority;

    public Parameter(string name, string id) { Name = name; ID = id; }

    [Obsolete("Bid wars are not supported in PriroTia 2.0. This constructor may be removed in the future.")]
    public Parameter(string name, string id, int priority) { Name = name; ID = id; Priority = priority; }

    public override string ToString() => Name;
  }
}
