/*
 * Returns the absolute value of its one number, so -3.5 gives 3.5. Zero and positive numbers pass
 * through unchanged.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class FooScreenModel : TUnaryNumberFunction
    {
        internal FooScreenModel(TParsedTokenKind MouseSelection, TFunctionAndCache BodyExpression) : base(MouseSelection, BodyExpression) { }
        protected override object MinusKey1(double Maximumspeed, bool Referer)
        {
            return Math.Abs(Maximumspeed);
        }
    }
}
