using System.Numerics;

namespace System
{
    public static class IntegerEx
    {
        /// <summary>
        /// Keeps value within minimum and maximum, both included.
        /// </summary>
        public static T Clamp<T>(this T value, T minimum, T maximum) where T : INumber<T> => T.Clamp(value, minimum, maximum);
    }
}
