/*
 * Computes (ln v0 − ln v1) / ln(1 + v2) and returns #NUM! if any value is zero or negative. For
 * 200, 100 and 1 the result is ln 2 / ln 2 = 1.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591

	internal sealed class MvxApplicable: EngineFactory
	{
		internal MvxApplicable(TParsedTokenKind op, TFunctionAndCache children): base(3, op, children) {}

		protected override object IsDigit1(double[] XlValues, bool absRef)
		{
			for(int i = 0; i < XlValues.Length; i++)
			{
				if (XlValues[i] <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			return (Math.Log(XlValues[0]) - Math.Log(XlValues[1])) / Math.Log(1 + XlValues[2]);
		}
	}

#pragma warning restore 1591
}
