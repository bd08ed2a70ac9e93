/*
 * Supplies the test for rounding away from zero: an odd whole number moves one more step, so
 * results are even. For example, 2.3 ceils to 3 and becomes 4, and 0 stays 0.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class TwoSettings : BlueFunction
    {
        internal TwoSettings(TParsedTokenKind OperatorType, TFunctionAndCache RelatedSymbols) : base(OperatorType, RelatedSymbols) { }
        protected override bool BeforeStart(double Charset)
        {
            return Convert.ToDecimal(Charset) % 2 != 0;
        }
    }
}
