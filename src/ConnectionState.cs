namespace PriroTia.Common
{
    /// <summary>
    /// Represents the connection state of a component.
    /// </summary>
    public enum ConnectionState : byte
    {
        /// <summary>
        /// Connected is 0x10 rather than 1, so compare against the members, not literal ones.
        /// </summary>
        Disconnected = 0x00,
        Connected = 0x10
    }
}
