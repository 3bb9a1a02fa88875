using System.Collections;
using System.Collections.Generic;

namespace PriroTia.Common
{
    /// <summary>
    /// The parameter values of an effect request, read by parameter ID; enumerates the values in
    /// the order they were given.
    /// </summary>
    public class ParameterResults : IEnumerable<IParameterValue>
    {
        private readonly Dictionary<string, IParameterValue> _values;

        public ParameterResults(IEnumerable<KeyValuePair<string, IParameterValue>> values) => _values = new Dictionary<string, IParameterValue>(values);

        public IParameterValue this[string id] => _values[id];

        public bool TryGetValue(string id, out IParameterValue value) => _values.TryGetValue(id, out value);

        public ParameterResults Clone() => new ParameterResults(_values);

        public IEnumerator<IParameterValue> GetEnumerator() => _values.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
