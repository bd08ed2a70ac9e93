/*
 * Folds values into their least common multiple: 4 and 6 give 4·6/2 = 12; a zero gcd, from two
 * zeros, gives 0.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class NameStyle : SafeRaise, IUserDefinedFunctionAggregator
    {
        protected override double OutputTypes(double v, double v2)
        {
            double gcd = RealTimer.PerformEnter(v, v2);
            if (gcd == 0) return 0;
            return v * v2 / gcd;
        }
    }
}
