using System;

namespace FlexCel.Core
{
/// <summary>
/// Returns the number of days between two date serial numbers.
/// </summary>
	internal sealed class TriggerState: PersonalInfo
	{
	internal TriggerState(TParsedTokenKind identity, TFunctionAndCache context):
		base (2, identity, context){}

		protected override object BinaryFold(double[] a, bool isHtml4)
		{
			// Negative serial numbers give a number error; fractions are dropped.
			if (a[0] < 0 || a[1] < 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Truncate(a[1]) - Math.Truncate(a[0]);
		}
	}
}
