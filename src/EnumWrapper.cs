using System;

namespace PriroTia.Common
{
    /// <summary>
    /// Wraps an enum value so it converts to and from the enum, and explicitly to its integer.
    /// </summary>
    [Serializable]
    public readonly struct EnumWrapper<T> where T : struct, Enum
    {
        public T Value { get; }

        public EnumWrapper(T value) => Value = value;

        public static implicit operator EnumWrapper<T>(T value) => new EnumWrapper<T>(value);
        public static implicit operator T(EnumWrapper<T> wrapper) => wrapper.Value;
        public static explicit operator int(EnumWrapper<T> wrapper) => Convert.ToInt32(wrapper.Value);
    }
}
