using System.Runtime.Serialization;

namespace System
{
    public static class SerializationInfoEx
    {
        /// <summary>
        /// False where info holds no value of that name.
        /// </summary>
        public static bool TryGetValue<T>(this SerializationInfo info, string name, Type type, out T value)
        {
            foreach (var entry in info)
                if (entry.Name == name)
                {
                    value = (T)info.GetValue(name, type);
                    return true;
                }
            value = default;
            return false;
        }
    }
}
