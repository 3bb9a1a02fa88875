using System.Collections.Generic;

namespace System
{
    public static class ListEx
    {
        /// <summary>
        /// The index of the first pair with that key, or -1.
        /// </summary>
        public static int IndexOfKey<TKey, TValue>(this IList<KeyValuePair<TKey, TValue>> list, TKey key)
        {
            for (var i = 0; i < list.Count; i++)
                if (EqualityComparer<TKey>.Default.Equals(list[i].Key, key))
                    return i;
            return -1;
        }
    }
}
