/*
 * Rounds its one number toward negative infinity, so 2.7 gives 2 and -2.3 gives -3, not -2.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class MySubSource : TUnaryNumberFunction
    {
        internal MySubSource(TParsedTokenKind MinusOne, TFunctionAndCache ViewportWidth) : base(MinusOne, ViewportWidth) { }
        protected override object MinusKey1(double DbBinaryType, bool JustADouble)
        {
            return Math.Floor(DbBinaryType);
        }
    }
}
