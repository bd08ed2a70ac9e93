/*
 * Returns the square root of its one number, so 9 gives 3. Negative numbers give #NUM! rather than
 * NaN.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class TcpFlags : TUnaryNumberFunction
    {
        internal TcpFlags(TParsedTokenKind ActualSize, TFunctionAndCache HasResources) : base(ActualSize, HasResources) { }
        protected override object MinusKey1(double LogsDir, bool RequestTraces)
        {
            if (LogsDir < 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Sqrt(LogsDir);
        }
    }
}
