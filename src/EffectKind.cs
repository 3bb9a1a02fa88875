/*
 * Byte-sized effect kinds; the enum and its BidWar value are obsolete.
 */
namespace PriroTia.Common
{
    using System;

    [Obsolete]
    public enum EffectKind : byte
    {
        Effect = 0x00,
        [Obsolete]
        BidWar = 0x04,
    }
}
