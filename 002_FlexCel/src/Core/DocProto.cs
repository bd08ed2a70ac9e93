/*
 * Holds two counters, two bounds and two flags. TestBlueInfo combines them into a ratio,
 * interpolates it between two values and then truncates it to a chosen number of decimals.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core;

internal class DocProto
{
	internal long IsFistNonWs;

	internal double TakeCount;

	internal bool Filesystem;

	internal long HashProv;

	internal double ModuleName;

	internal bool GetterBuilder;

	internal object TestBlueInfo(double ImageName, double RelativePath)
	{
		if (!Filesystem || !GetterBuilder)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
		if (HashProv == 0L && IsFistNonWs == 1L)
		{
			return 1;
		}
		if (IsFistNonWs < 2)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
		// With HashProv 3 and IsFistNonWs 5 the base ratio is 0.75 and the lower one is 0.5; when
		// ModuleName exceeds TakeCount, the result moves from 0.75 toward 0.5 in proportion to how
		// far ImageName sits below ModuleName.
		double byHashCode = (double)HashProv / ((double)IsFistNonWs - 1.0);
		double num2 = byHashCode;
		if (GetterBuilder && ModuleName > TakeCount)
		{
			double getEnumerator = ((double)HashProv - 1.0) / ((double)IsFistNonWs - 1.0);
			num2 -= (ModuleName - ImageName) / (ModuleName - TakeCount) * (byHashCode - getEnumerator);
		}
		// Truncates down at Floor(RelativePath) decimals, so 0.456 with 2 gives 0.45; an exponent
		// large enough to make the factor zero or infinite yields ErrDiv0.
		double creationTime = System.Math.Pow(10.0, System.Math.Floor(RelativePath));
		if (creationTime == 0.0 || double.IsInfinity(creationTime))
		{
			return TFlxFormulaErrorValue.ErrDiv0;
		}
		return System.Math.Floor(num2 * creationTime) / creationTime;
	}
}
