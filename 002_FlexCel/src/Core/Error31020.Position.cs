/*
 * One-argument numeric function that computes the inverse hyperbolic cotangent, ln((1 + x) / (x -
 * 1)) / 2.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class OpenIdChannel : ScreenBlendOp
    {
        internal OpenIdChannel(TParsedTokenKind FooValueBar, TFunctionAndCache FilterString) : base(FooValueBar, FilterString) { }


        protected override object BeginAbortCopy(double XapFile, bool ImportPaths)
        {
            // The function is defined only for |x| > 1. Example: x = 3 gives ln 2 / 2, about
            // 0.347.
            if (System.Math.Abs(XapFile) <= 1) return TFlxFormulaErrorValue.ErrNum;
            return System.Math.Log((1 + XapFile) / (XapFile - 1)) / 2;
        }
    }
}
