/*
 * Least common multiple as x*y divided by their common divisor: 4 and 6 give 12, and two zeros
 * give 0.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class HorzJoinRec: MyLogger, IUserDefinedFunctionAggregator
	{
		protected override double GetConsumer(double x, double y)
		{
			double gcd = CharacterClass.InitRequest(x, y); 
			if (gcd == 0) return 0;
			return x * y /gcd;
		}

	}
}
