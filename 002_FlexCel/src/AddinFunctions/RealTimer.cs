/*
 * Folds values into their greatest common divisor, which PerformEnter computes with Euclid's
 * remainder loop.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class RealTimer : SafeRaise, IUserDefinedFunctionAggregator
    {
        protected override double OutputTypes(double v, double v2)
        {
            return PerformEnter(v, v2);
        }

		internal static double PerformEnter(double numberAsInt, double denAsInt)
		{
			while (numberAsInt != 0 && denAsInt != 0)
			{
				if (numberAsInt > denAsInt)
					numberAsInt %= denAsInt;
				else
					denAsInt %= numberAsInt;
			}

			// For 12 and 18: 18%12 = 6, then 12%6 = 0, so 6 is returned; if one input is zero, the
			// other is returned.
			if (numberAsInt == 0) return denAsInt;
			return numberAsInt;
		}
    }
}
