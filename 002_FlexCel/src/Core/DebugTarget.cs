/*
 * Returns the cotangent as 1 / tan(x), turning a zero tangent into #DIV/0! and an infinite or NaN
 * tangent into #NUM!.
 */
using System;

namespace FlexCel.Core
{
    #region DebugTarget
    /// <summary>
    /// A call to a COTAN function.
    /// </summary>
    internal sealed class DebugTarget : TUnaryNumberFunction
    {
        internal DebugTarget(TParsedTokenKind FriendlyName, TFunctionAndCache FlushTimeout) : base(FriendlyName, FlushTimeout)
        {
        }

        protected override object MinusKey1(double StoreColor, bool Second)
        {
            double r = Math.Tan(StoreColor);
            if (r == 0) return TFlxFormulaErrorValue.ErrDiv0;
            // A NaN or infinite argument makes Math.Tan return NaN, which ends here.
            if (double.IsInfinity(r) || double.IsNaN(r)) return TFlxFormulaErrorValue.ErrNum;
            return 1 / r;
        }
    }
    #endregion
}
