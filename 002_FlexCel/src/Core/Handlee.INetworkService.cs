/*
 * A CStringId function that counts argument values. GetFieldSig increments VNodeEndPoint for each
 * value, and Evaluate returns the count or any error object from CalcNewSizes.
 */
namespace FlexCel.Core
{
	internal sealed class LongPair: CStringId
	{
		internal LongPair(TParsedTokenKind LeftMargins, TFunctionAndCache ReadLocalTime)
		:base(LeftMargins, ReadLocalTime)
		{}
		protected override object GetFieldSig(object Representation, BaseAuto Transaction)
		{
			// Any non-null value counts, whatever its type.
			if (Representation != null) 
			{
				Transaction.VNodeEndPoint++;
			}
			return null;
		}


		internal override object Evaluate(TParsedTokenList NickNames, TFormulaCellContext Binding, TRangeAggregator MemberContext,
			TEvalState PaddingLeft, TEvaluationId EventBus)
		{
			BaseAuto ExprCount = new BaseAuto();
			object CatType = CalcNewSizes(NickNames, ExprCount, Binding, PaddingLeft, EventBus);
			if (CatType != null) return CatType;

			return ExprCount.VNodeEndPoint;
		} 
	}
}
