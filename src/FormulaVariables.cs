/*
 * Contracts for formula inputs: a source of the current game and its active effects, and a
 * variable reducible to a long.
 */
using System.Collections.Generic;

namespace PriroTia.Common
{
    public interface IBitGameStateProvider
    {
        Game Game { get; }
        IReadOnlyList<EffectInstance> CurrentEffects { get; }
    }
    
    public interface IFormulaVariable
    {
        public long Reduce();
        public string FinalCode { get; }
        public FormulaVariableType FormulaVariableType { get; }
        public object AsSimpleType { get; }
    }
}
