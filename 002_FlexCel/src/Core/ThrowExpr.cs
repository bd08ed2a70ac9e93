/*
 * Returns (e^{2y} − 1) / (e^{2y} + 1), the hyperbolic tangent.
 */
using System;
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
    internal sealed class ThrowExpr : TUnaryNumberFunction
    {
        internal ThrowExpr(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(funcDef, tokenClass)
        {
        }

        protected override object MinusKey1(double y, bool isArray)
        {
            double exp2y = System.Math.Exp(2D * y);
            // For a large y such as 400, the exponential overflows and the ratio would be NaN, so
            // 1 is returned instead.
            return double.IsPositiveInfinity(exp2y) ? 1D : (exp2y - 1D) / (exp2y + 1D);
        }
    }
}
