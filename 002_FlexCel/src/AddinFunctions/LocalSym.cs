/*
 * Least common multiple as a*b/gcd: 4 and 6 give 24/2 = 12, and two zeros give 0.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class LocalSym : ReaderBase, IUserDefinedFunctionAggregator
	{
		protected override double FindCycles(double a, double b)
		{
			double gcd = CV_int.GenCode(a, b);
			if (gcd == 0) return 0;

			return a * b / gcd;
		}
	}
}
