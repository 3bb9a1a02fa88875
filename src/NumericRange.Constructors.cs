using System;
using System.Globalization;

namespace PriroTia.Common
{
    public readonly partial struct NumericRange<TValue>
    {
        public NumericRange(TValue minimum, TValue maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// The minimum is one.
        /// </summary>
        public NumericRange(TValue maximum) : this(TValue.One, maximum) { }

        /// <summary>
        /// Takes the boxed JSON numbers (long, int or byte) that NumericRangeConverter passes
        /// through Activator.CreateInstance, converted to TValue.
        /// </summary>
        public NumericRange(IConvertible minimum, IConvertible maximum)
            : this((TValue)minimum.ToType(typeof(TValue), CultureInfo.InvariantCulture), (TValue)maximum.ToType(typeof(TValue), CultureInfo.InvariantCulture)) { }

        public bool IsOne => Minimum == TValue.One && Maximum == TValue.One;

        public override string ToString() => Minimum == Maximum ? $"{Maximum}" : $"{Minimum}-{Maximum}";
    }
}
