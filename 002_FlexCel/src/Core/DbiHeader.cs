/*
 * Computes the hyperbolic tangent as (e^2v - 1)/(e^2v + 1), returning 1 once e^2v overflows to
 * infinity; v = 0 gives 0.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class DbiHeader : TUnaryNumberFunction
    {
        internal DbiHeader(TParsedTokenKind kind, TFunctionAndCache file)
            : base(kind, file) { }

        override protected object MinusKey1(double v, bool cum)
        {
            double ev = Math.Exp(2 * v);
            return double.IsPositiveInfinity(ev) ? 1.0 : (ev - 1) / (ev + 1);
        }
    }
}
