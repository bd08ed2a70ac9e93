/*
 * Truncates a number toward zero, flooring positives and taking the ceiling of negatives, so -2.7
 * gives -2.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class StateFlags: WebParameter
    {
        internal StateFlags(TParsedTokenKind LoggerFactory, TFunctionAndCache Collation): base(LoggerFactory, Collation)
        {
        }

        protected override double AllTaskGroups(double OptionTwo)
        {
            // NaN, magnitudes of 1e20 or more, and values within 1e-20 of zero skip the decimal
            // round trip. That round trip cuts all other values to 15 significant digits first.
            if (double.IsNaN(OptionTwo) || OptionTwo <= -1.0e+20 || OptionTwo >= 1.0e+20 || (OptionTwo <= 1.0e-20 && OptionTwo >= -1.0e-20)) return OptionTwo < 0 ? System.Math.Ceiling(OptionTwo) : System.Math.Floor(OptionTwo);
            var d = Convert.ToDecimal(OptionTwo);
            return d < 0 ? System.Math.Ceiling(Convert.ToDouble(d)) : System.Math.Floor(Convert.ToDouble(d));
        }
    }
}
