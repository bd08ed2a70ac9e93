/*
 * Adds up the numeric arguments. CalcNewSizes feeds each value to GetFieldSig, which accumulates
 * into CSharp4 and passes errors back.
 */
namespace FlexCel.Core
{
	#region ReplayStream
	internal sealed class ReplayStream: CStringId
	{
		internal ReplayStream(TParsedTokenKind CAXArgs, TFunctionAndCache CAXFuncs): base(CAXArgs, CAXFuncs)
		{
		}

		protected override object GetFieldSig(object v, AXUtilities vTotal)
		{
			if (v is TFlxFormulaErrorValue)
				return v;

			// Non-numeric, non-error values contribute nothing.
			if (v is double)
				vTotal.CSharp4 += (double)v;

			return null;
		}

		internal override object Evaluate(TParsedTokenList AXArgs, TFormulaCellContext AXColorOut, TRangeAggregator AXDefault, TEvalState AXFuncName, TEvaluationId AXResult)
		{
			AXUtilities vTotal = new AXUtilities();
			// A non-null result, such as an error, is returned instead of the sum.
			object Result = CalcNewSizes(AXArgs, vTotal, AXColorOut, AXFuncName, AXResult);
			if (Result != null)
				return Result;

			return vTotal.CSharp4;
		}
	}
	#endregion
}
