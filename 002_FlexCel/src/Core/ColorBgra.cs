/*
 * Returns the sign of its one number as a double, so -4.2 gives -1, 0 gives 0 and 7 gives 1.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class ColorBgra : TUnaryNumberFunction
    {
        internal ColorBgra(TParsedTokenKind ToolName, TFunctionAndCache ReadTimeout) : base(ToolName, ReadTimeout) { }
        protected override object MinusKey1(double ProviderName, bool TimeMillis)
        {
            return (double)Math.Sign(ProviderName);
        }
    }
}
