/*
 * Averages the numeric arguments. GetFieldSig keeps a running sum in CSharp4 and a count in
 * ReadTime, and Evaluate divides the two.
 */
namespace FlexCel.Core
{
	#region RequiresEx
	internal sealed class RequiresEx: CStringId
	{
		internal RequiresEx(TParsedTokenKind CAXArgs, TFunctionAndCache CAXFuncs): base(CAXArgs, CAXFuncs)
		{
		}

		protected override object GetFieldSig(object v, AXUtilities OutputNull)
		{
			if (v is TFlxFormulaErrorValue)
				return v;

			if (v is double)
			{
				// Only numbers are counted, so other values do not lower the average.
				OutputNull.ReadTime++;
				OutputNull.CSharp4 += (double)v;
			}
			return null;
		}

		internal override object Evaluate(TParsedTokenList MAXArgs, TFormulaCellContext MAXColorOut, TRangeAggregator MAXDefault, TEvalState MAXFuncNam, TEvaluationId MAXResult)
		{
			AXUtilities OutputNull = new AXUtilities();
			object Result = CalcNewSizes(MAXArgs, OutputNull, MAXColorOut, MAXFuncNam, MAXResult);
			if (Result != null)
				return Result;

			// With no numbers, the count is zero and a division-by-zero error is returned instead
			// of dividing.
			if (OutputNull.ReadTime == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			// For example, values 2 and 4 give a sum of 6 and a count of 2, so the result is 3.
			return OutputNull.CSharp4 / OutputNull.ReadTime;
		}
	}
	#endregion
}
