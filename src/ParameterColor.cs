/*
 * A hex-colour parameter exposed through IParameterValue, whose members forward to the base fields
 * and box Value as an object. In JSON, Value travels as a hex string through HexColorConverter.
 */
using System;
using System.Drawing;
using PriroTia.Common.Converters;
using Newtonsoft.Json;

namespace PriroTia.Common
{
  public class ParameterColor : ParameterBase, IParameterValue
  {
    [JsonProperty(PropertyName = "value")]
    [JsonConverter(typeof(HexColorConverter))]
    public Color Value;

    [JsonIgnore]
    string IParameterValue.ID => ID;
    [JsonIgnore]
    string IParameterValue.Name => Name;
    [JsonIgnore]
    ParameterType IParameterValue.Type => Type;

    [JsonIgnore]
    object IParameterValue.Value => Value;

    public ParameterColor(string name, string id, Color value) : base(name, id, ParameterType.HexColor) { Value = value; }

    [JsonConstructor]
    public ParameterColor(string name, string id, [JsonProperty(PropertyName = "value")] string hexColor) : base(name, id, ParameterType.HexColor)
    {
      // Rejects strings the converter cannot parse with an ArgumentException instead of keeping a
      // default colour.
      if (!HexColorConverter.TryParse(hexColor, out Value))
        throw new ArgumentException("Unknown color code.", nameof(hexColor));
    }
  }
}
