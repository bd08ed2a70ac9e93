/*
 * Supplies the whole-number step for the shared digit-rounding base, moving a value away from
 * zero.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class ConfigA : UpdateOption
    {
        internal ConfigA(TParsedTokenKind MarkerType, TFunctionAndCache DocComment) : base(MarkerType, DocComment) { }
        protected override double SelectTrigger(double Rectangle)
        {
            // Between 1e-20 and 1e20 in magnitude, the value goes through decimal, which keeps 15
            // significant digits. So 2.0000000000000004 becomes 2 and is not pushed up to 3.
            if (Rectangle > -1e20 && Rectangle < 1e20)
            {
                if (Rectangle > 1e-20 || Rectangle < -1e-20)
                {
                    decimal decResult = Convert.ToDecimal(Rectangle);
                    // Positives use Ceiling and the rest Floor, so 2.1 gives 3 and -2.1 gives -3.
                    if (decResult > 0) return Math.Ceiling(Convert.ToDouble(decResult));
                    return Math.Floor(Convert.ToDouble(decResult));
                }
            }

            if (Rectangle > 0) return Math.Ceiling(Convert.ToDouble(Rectangle));
            return Math.Floor(Convert.ToDouble(Rectangle));
        }
    }
}
