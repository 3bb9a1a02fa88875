/*
 * Pairs a parameter's name and ID with one chosen value of any type, serialized under "value", and
 * exposes them untyped through IParameterValue.
 */
using Newtonsoft.Json;


namespace PriroTia.Common
{
    public class ParameterValue<TValue> : ParameterBase, IParameterValue
    {
        [JsonProperty(PropertyName = "value")]
        public TValue Value;

        [JsonIgnore] string IParameterValue.ID => ID;
        [JsonIgnore] string IParameterValue.Name => Name;
        [JsonIgnore] ParameterType IParameterValue.Type => Type;

        /// <summary>
        /// The base type is set to Options whatever the value is.
        /// </summary>
        [JsonConstructor]
        public ParameterValue(string name, string id, TValue value) : base(name, id, ParameterType.Options)
        {
            Value = value;
        }

        [JsonIgnore] object IParameterValue.Value => Value;

        public override string ToString() => Name;

    }
}
