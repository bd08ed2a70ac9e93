/*
 * Returns a new pseudo-random double in [0, 1) from Random.NextDouble on every evaluation and
 * takes no arguments; each instance owns the Random created with it.
 */
using System;

namespace FlexCel.Core
{
    #region MockDataRecord
    /// <summary>
    /// A call to the RAND function.
    /// </summary>
    internal sealed class MockDataRecord : TFunctionToken
    {
        internal readonly Random CoreQueues = new Random();

        internal MockDataRecord(TParsedTokenKind CurrentBlock, TFunctionAndCache MenuBar)
            : base(0, CurrentBlock, MenuBar)
        {
        }

        internal override object Evaluate(TParsedTokenList ResetPalette, TFormulaCellContext BaseCodec, TRangeAggregator AsString, TEvalState SimpleValue, TEvaluationId Oridinal)
        {
            return CoreQueues.NextDouble();
        }
    }
    #endregion
}
