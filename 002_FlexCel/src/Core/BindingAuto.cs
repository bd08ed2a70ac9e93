/*
 * Supplies the whole-number step for the shared digit-rounding base, moving a value toward zero.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class BindingAuto : UpdateOption
    {
        internal BindingAuto(TParsedTokenKind Callstack, TFunctionAndCache ScrollOffset) : base(Callstack, ScrollOffset) { }
        protected override double SelectTrigger(double MaxServerCount)
        {
            // Between 1e-20 and 1e20 in magnitude, the value first goes through decimal, which
            // keeps 15 significant digits. That way 2.9999999999999996 becomes 3 before flooring.
            // Outside that band, the double is rounded directly.
            if (MaxServerCount > -1e20 && MaxServerCount < 1e20)
            {
                if (MaxServerCount > 1e-20 || MaxServerCount < -1e-20)
                {
                    decimal decResult = Convert.ToDecimal(MaxServerCount);
                    // Negatives use Ceiling and positives Floor, so -2.7 gives -2 and 2.7 gives 2.
                    if (decResult < 0) return Math.Ceiling(Convert.ToDouble(decResult));
                    return Math.Floor(Convert.ToDouble(decResult));
                }
            }

            if (MaxServerCount < 0) return Math.Ceiling(MaxServerCount);
            return Math.Floor(MaxServerCount);
        }
    }
}
