using System;

namespace PriroTia.Common
{
    /// <summary>
    /// The status of an effect response. Each named status is one bit of the ExceptionReport mask,
    /// so it falls in exactly one EffectStatusEx category; a status with none of those bits is a
    /// setup status.
    /// </summary>
    [Flags]
    public enum EffectStatus
    {
        Success = 0x01,
        FailTemporary = 0x02,
        DelayUnknown = 0x04,
        TimedBegin = 0x08,
        ConnectorAble = 0x10,
        MenuAvailable = 0x20,
        ExceptionReport = 0x3F
    }
}
