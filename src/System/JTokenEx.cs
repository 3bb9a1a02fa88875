using Newtonsoft.Json.Linq;

namespace System
{
    public static class JTokenEx
    {
        /// <summary>
        /// False where the token does not convert to T.
        /// </summary>
        public static bool TryGetValue<T>(this JToken token, out T value)
        {
            try
            {
                value = token.ToObject<T>();
                return true;
            }
            catch (Exception)
            {
                value = default;
                return false;
            }
        }
    }
}
