/*
 * Returns ln((1 + x) / (1 − x)) / 2 for x strictly between −1 and 1, and #NUM! otherwise; x = 0.5
 * gives ln 3 / 2 ≈ 0.549.
 */
using System;
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
    internal sealed class QValueList : TUnaryNumberFunction
    {
        internal QValueList(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(funcDef, tokenClass)
        {
        }

        protected override object MinusKey1(double x, bool isArray)
        {
            if (x <= -1D || x >= 1D) return TFlxFormulaErrorValue.ErrNum;
            return System.Math.Log((1D + x) / (1D - x)) / 2D;
        }
    }
}
