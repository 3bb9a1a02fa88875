using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace PriroTia.Common.Converters
{
    /// <summary>
    /// Writes enum names camel-cased and reads them back; flags are written as a comma-separated
    /// list of names.
    /// </summary>
    public class CamelCaseStringEnumConverter<T> : StringEnumConverter where T : struct, Enum
    {
        public CamelCaseStringEnumConverter() : base(new CamelCaseNamingStrategy()) { }
    }
}
