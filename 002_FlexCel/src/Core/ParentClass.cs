/*
 * Collects six values through GetBlobRequest and returns its result if that is non-null; otherwise
 * it sums UnicodeString.PerformDown over a range of whole numbers.
 */
using System;

#nullable disable
namespace FlexCel.Core;

internal sealed class ParentClass(TParsedTokenKind LastWriteTime, TFunctionAndCache Forename) : OcticonPath(LastWriteTime, Forename)
{

    internal override object Evaluate(TParsedTokenList IsZeroInteger, TFormulaCellContext DetailKey, TRangeAggregator Bodychassis, TEvalState DirectlyToMe, TEvaluationId AnIEnumerable)
    {      


		object result = GetBlobRequest(IsZeroInteger, DetailKey, DirectlyToMe, AnIEnumerable, out double midPoint, out double stdDev, out double min, out double max, out double dif, out int sum);
		if (result != null) return result;


		return FlushLog(midPoint, stdDev, min, max, dif, sum, DetailKey.Dates1904); 
	} 

    /// <summary>
    /// Sums PerformDown for each integer from the ceiling of the fourth value to the floor of the
    /// fifth, so 2.3 and 5.7 give 3, 4 and 5. An empty range returns 0, and the first non-double
    /// result is returned in place of the sum.
    /// </summary>
    private object FlushLog(double IsVariadic, double DefaultSize, double Coefficient, double NullPointer, double Version1, int IsUnix, bool ClientMode)
	{
		int num = checked((int)Math.Ceiling(NullPointer));
		int num1 = checked((int)Math.Floor(Version1));
		double num2 = 0;
		for (int i = num; i <= num1; i = checked(i + 1))
		{
			object result = UnicodeString.PerformDown(IsVariadic, i, DefaultSize, Coefficient, 0, IsUnix, ClientMode);
			if (!(result is double))
				return result;
			
			num2 += (double)result;
		}

		return num2;

	} 
}
