/*
 * A CStringId function returning the smallest numeric argument. GetFieldSig keeps the minimum in
 * MockModule1, and error values are handed back.
 */
namespace FlexCel.Core
{
	internal sealed class OcticonPaths: CStringId
	{
		internal OcticonPaths(TParsedTokenKind SomeDate, TFunctionAndCache ShowError)
		:base(SomeDate, ShowError)
		{}
		protected override object GetFieldSig(object SendCallbacks, BaseAuto ValuePlusOne)
		{
			if (SendCallbacks is TFlxFormulaErrorValue) return SendCallbacks;
			if (SendCallbacks is double) 
			{
				// While PageBlobValue is set, the first number replaces the seed. After that, only
				// smaller numbers do, so 5, 2, 7 gives 2.
				if (ValuePlusOne.PageBlobValue || ((double)SendCallbacks < ValuePlusOne.MockModule1))
				{
					ValuePlusOne.MockModule1 = (double)SendCallbacks;
					ValuePlusOne.PageBlobValue = false;
				}

			}
			return null;
		}

		internal override object Evaluate(TParsedTokenList DataType, TFormulaCellContext Int32Property, TRangeAggregator UpdateUrl,
			TEvalState UrlPrefix, TEvaluationId HttpResponse)
		{
			BaseAuto ExprCount = new BaseAuto();
			object CatType = CalcNewSizes(DataType, ExprCount, Int32Property, UrlPrefix, HttpResponse);
			if (CatType != null) return CatType;
			return ExprCount.MockModule1;
		}
	}
}
