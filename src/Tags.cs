/*
 * String constants whose values equal their own field names, grouped as report and client, effect,
 * connector and Unity names.
 */
namespace PriroTia.Common
{
    public static class Tags
    {
        public const string Report = "Report";
        public const string Client = "Client";

        public const string Effect = "Effect";
        public const string EffectPack = "EffectPack";
        public const string EffectLifecycle = "EffectLifecycle";

        public const string Connector = "Connector";

        public const string Unity = "Unity";
    }
}
