/*
 * Read-only view of a parameter's identity, type and untyped value.
 */
namespace PriroTia.Common
{
    public interface IParameterValue
    {
        string ID { get; }
        string Name { get; }
        ParameterBase.ParameterType Type { get; }
        object Value { get; }
    }
}
