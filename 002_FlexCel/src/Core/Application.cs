/*
 * Computes the largest numeric argument. GetFieldSig is the per-value callback that CalcNewSizes
 * uses to fill a shared AXUtilities accumulator.
 */
namespace FlexCel.Core
{
	#region Application
	internal sealed class Application: CStringId
	{
		internal Application(TParsedTokenKind CAXArgs, TFunctionAndCache CAXFuncs): base(CAXArgs, CAXFuncs)
		{
		}

		/// <summary>
		/// Error values are returned to stop evaluation, and numbers update the running maximum in
		/// CSharp4. Any other value yields null and is ignored.
		/// </summary>
		protected override object GetFieldSig(object v, AXUtilities Total)
		{
			if (v is TFlxFormulaErrorValue)
				return v;

			if (v is double) //if not a double, we just discard it.
			{
				// While Trailer is set, the first number is stored whatever CSharp4 holds. After
				// that, only a larger value replaces it: for 3, 7, 5 the result is 7.
				if (Total.Trailer || (double)v > Total.CSharp4)
				{
					Total.CSharp4 = (double)v;
					Total.Trailer = false; //we found at least one non empty value.
				}
			}
			return null;
		}

		internal override object Evaluate(TParsedTokenList AXArgs, TFormulaCellContext AXColorOut, TRangeAggregator AXDefault, TEvalState AXFuncName, TEvaluationId AXResult)
		{
			AXUtilities Total = new AXUtilities();
			// A non-null result, such as an error, wins over the accumulated maximum.
			object Result = CalcNewSizes(AXArgs, Total, AXColorOut, AXFuncName, AXResult);
			if (Result != null)
				return Result;

			return Total.CSharp4;
		}
	}
	#endregion
}
