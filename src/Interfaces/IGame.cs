/*
 * Read-only game description: optional ID, names, and free and remote flags.
 */
namespace PriroTia.Common.Interfaces
{
    public interface IGame
    {
        uint? ID { get; }
        string Name { get; }
        string SafeName { get; }
        bool Free { get; }
        bool Remote { get; }
    }
}
