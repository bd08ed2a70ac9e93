/*
 * Returns the whole-number difference of two non-negative inputs, second minus first after
 * truncation, so 3.2 and 10.9 give 7. A negative input gives #NUM!.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class ReadProcessor: ArrayComparer
	{

		internal ReadProcessor(TParsedTokenKind RestCMD, TFunctionAndCache TimeFormatDays): base(2, RestCMD, TimeFormatDays)
		{
			
		}

		protected override object BinaryFold(double[] NestedTypes, bool ServiceClient)
		{
			if (NestedTypes[0] < 0 || NestedTypes[1] < 0) return TFlxFormulaErrorValue.ErrNum;

			return Math.Truncate(NestedTypes[1]) - Math.Truncate(NestedTypes[0]);
		}
	}
}
