/*
 * Read-only item type description, with TryParse turning an arbitrary, possibly null, value into a
 * long.
 */
namespace PriroTia.Common.Interfaces
{
    public interface IItemType
    {
        uint? ID { get; }
        string Name { get; }
        string SafeName { get; }

        ItemType.Subtype Type { get; }
        string Meta { get; }
        bool TryParse(object? value, out long result);
    }
}
