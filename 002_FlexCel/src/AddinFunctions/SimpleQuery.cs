/*
 * Folds values into their least common multiple as a * b / gcd; for example, 4 and 6 give 24 / 2 =
 * 12.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class SimpleQuery: Changing, IUserDefinedFunctionAggregator
	{
		public SimpleQuery():base()
		{
		}

	    protected override double SetIsChecked(double Deselect, double CurrentChunk)
	    {
	        double gcd = DocProto.GetHotkey(Deselect, CurrentChunk);
            // The gcd is zero only when both values are zero.
            if (gcd == 0) return 0;
	        return (Deselect * CurrentChunk) / gcd;
	    }
	}
}
