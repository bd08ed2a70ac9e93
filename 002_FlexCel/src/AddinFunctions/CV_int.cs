/*
 * Euclid's remainder loop for the greatest common divisor: GenCode(12, 18) gives 6, and a zero
 * argument returns the other one.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class CV_int : ReaderBase, IUserDefinedFunctionAggregator
	{
		protected override double FindCycles(double a, double b)
		{
			return GenCode(a, b);
		}

		internal static double GenCode(double a, double b)
		{
			while (a != 0 && b != 0)
			{
				if (a > b)
					a %= b;
				else
					b %= a;
			}

			if (a == 0)
				return b;
			else
				return a;
		}
	}
}
