/*
 * Classifies an EffectStatus by masking it with ExceptionReport and comparing the masked bits with
 * one category value per method; IsSetup holds when no masked bit is set.
 */
namespace PriroTia.Common
{
    public static class EffectStatusEx
    {
        public static bool IsSetup(this EffectStatus value) => (value & EffectStatus.ExceptionReport) == 0;
        /// <summary>
        /// This is equality after masking, so any extra bit inside the mask makes it false even
        /// when the Success bits are present.
        /// </summary>
        public static bool IsSuccess(this EffectStatus value) => (value & EffectStatus.ExceptionReport) == EffectStatus.Success;
        public static bool IsFailure(this EffectStatus value) => (value & EffectStatus.ExceptionReport) == EffectStatus.FailTemporary;
        public static bool IsDelay(this EffectStatus value) => (value & EffectStatus.ExceptionReport) == EffectStatus.DelayUnknown;
        public static bool IsTimedUpdate(this EffectStatus value) => (value & EffectStatus.ExceptionReport) == EffectStatus.TimedBegin;
        public static bool IsConnectorStatus(this EffectStatus value) => (value & EffectStatus.ExceptionReport) == EffectStatus.ConnectorAble;
        public static bool IsEffectStatic(this EffectStatus value) => (value & EffectStatus.ExceptionReport) == EffectStatus.MenuAvailable;
    }
}
