/*
 * Forwards Empty<T>() to Array.Empty<T>, which returns one shared zero-length array per T.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace System
{
    public static class ArrayEx
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T[] Empty<T>() => Array.Empty<T>();
    }
}
