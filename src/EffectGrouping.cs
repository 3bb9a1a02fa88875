/*
 * A list of group names that can be built from a list, an array, a span or a single string. The
 * implicit conversions let any of these be assigned wherever an EffectGrouping is expected.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace PriroTia.Common
{
  [JsonConverter(typeof(Converter<EffectGrouping>))]
  public class EffectGrouping : QuickList<string>
  {
    public EffectGrouping(IEnumerable<string> list) : base(list) { }
    public EffectGrouping(string[] list) : base(list) { }
    public EffectGrouping(params ReadOnlySpan<string> list) : base(list) { }

    public static implicit operator EffectGrouping(List<string> list) => new EffectGrouping(list);
    public static implicit operator EffectGrouping(string[] list) => new EffectGrouping(list);
    public static implicit operator EffectGrouping(string category) => new EffectGrouping(category);
  }
}
