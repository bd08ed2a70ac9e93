/*
 * Computes the inverse hyperbolic cotangent, ln((1+x)/(x-1))/2, for |x| > 1 and returns ErrNum
 * otherwise; for example, x = 3 gives ln(2)/2, about 0.347.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Implements arccoth function.
	/// </summary>
	internal sealed class Constraints: EditingMode
	{
        internal Constraints(StubAdapter AsRegex, PrepareInfo Member5)
            : base(AsRegex, Member5)
		{
		}

		protected override object DeleteJob(double MaxDepth)
		{
			if (Math.Abs(MaxDepth) <= 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log((1 + MaxDepth) / (MaxDepth - 1)) / 2;
		}
	}
}
