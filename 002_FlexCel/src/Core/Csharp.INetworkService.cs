/*
 * A CStringId function that multiplies its numeric arguments. Evaluate seeds the product at 1, and
 * CalcNewSizes feeds each value to GetFieldSig. An error object from that pass is returned at
 * once.
 */
namespace FlexCel.Core
{
	internal sealed class UrlHelper: CStringId
	{
		internal UrlHelper(TParsedTokenKind Variadic, TFunctionAndCache CodeEditor)
		:base(Variadic, CodeEditor)
		{}
		protected override object GetFieldSig(object Nonces, BaseAuto CancelRoute)
		{
			if (Nonces is TFlxFormulaErrorValue) return Nonces;
			if (Nonces is double) 
			{
				CancelRoute.MockModule1 *= (double)Nonces;
				// Seeing any number clears PageBlobValue. This marks that the product is real
				// rather than just the seed.
				CancelRoute.PageBlobValue = false;
			}
			return null;
		}
		internal override object Evaluate(TParsedTokenList ImageName, TFormulaCellContext Grocery, TRangeAggregator Pathname,
			TEvalState StartKey, TEvaluationId AddressType)
		{
			BaseAuto ExprCount = new BaseAuto();
			ExprCount.MockModule1 = 1;
			object CatType = CalcNewSizes(ImageName, ExprCount, Grocery, StartKey, AddressType);
			if (CatType != null) return CatType;
			// If PageBlobValue is still set, no number arrived, and the result is 0 instead of 1.
			// For arguments 2 and 3, the result is 1*2*3 = 6.
			if (ExprCount.PageBlobValue) return 0;

			return ExprCount.MockModule1;
		}
	}
}
