/*
 * Formula function that hands evaluation entirely to the inherited DrawGradient helper, passing
 * BlockingQueue.Unresolved in place of the caller's errorValue.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    sealed internal class ModuleReader: PropertyKey
    {
		/// <summary>
		/// Fixed base arguments 0, false, false accompany the function identity.
		/// </summary>
		internal ModuleReader(int fnKind, TParsedTokenKind loc, TFunctionAndCache current):base(fnKind, loc, current, 0, false, false) {}

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext stack, TRangeAggregator errorValue, TEvalState evaluate, TEvaluationId address)
        {
			return DrawGradient(args, stack, BlockingQueue.Unresolved, evaluate, address, false);
        }
    }
}
