using Newtonsoft.Json.Serialization;

namespace System
{
    public static class EnumEx
    {
        private static readonly CamelCaseNamingStrategy CAMEL_CASE = new CamelCaseNamingStrategy();

        /// <summary>
        /// The member's name camel-cased the way CamelCaseStringEnumConverter writes it, so SDK
        /// becomes "sdk".
        /// </summary>
        public static string ToCamelCase(this Enum value) => CAMEL_CASE.GetPropertyName(value.ToString(), false);

        /// <summary>
        /// Null where no member has that value.
        /// </summary>
        public static string GetName<T>(T value) where T : struct, Enum => Enum.GetName(value);
    }
}
