/*
 * Base for parameters, holding a read-only ID, Name and Type set once by the constructor. Name
 * serialises as "title", Type as "options" or "hex-color", and ID is never written.
 */
using PriroTia.Common.Converters;
using Newtonsoft.Json;

namespace PriroTia.Common
{
  public abstract class ParameterBase
  {
    [JsonConverter(typeof(AnnotatedEnumConverter<ParameterType>))]
    public enum ParameterType
    {
      [AnnotatedEnumConverter<ParameterType>.JsonValue("options")]
      Options = 0,

      [AnnotatedEnumConverter<ParameterType>.JsonValue("hex-color")]
      HexColor = 1
    }

    [JsonIgnore]
    public readonly string ID;
    [JsonProperty(PropertyName = "title")]
    public readonly string Name;
    [JsonProperty(PropertyName = "type")]
    public readonly ParameterType Type;

    protected ParameterBase(string name, string id, ParameterType type)
    {
      ID = id;
      Name = name;
      Type = type;
    }
  }
}
