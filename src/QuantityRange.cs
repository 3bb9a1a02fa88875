// An effect's quantity: the numeric range over uint (Effect.DefaultQuantity is uint).
global using QuantityRange = PriroTia.Common.NumericRange<uint>;
