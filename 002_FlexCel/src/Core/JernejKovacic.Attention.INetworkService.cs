/*
 * A CStringId function that counts numeric values. GetFieldSig increments VNodeEndPoint for each
 * double, and Evaluate returns the count or any error from CalcNewSizes.
 */
namespace FlexCel.Core
{
	internal sealed class CompileLess : CStringId
	{
		internal CompileLess(TParsedTokenKind ForwardMessage, TFunctionAndCache OnErrorHook)
		:base(ForwardMessage, OnErrorHook)
		{}
		protected override object GetFieldSig(object Plugins, BaseAuto BirthDate)
		{
			// Text, booleans, errors and null are not counted.
			if (Plugins is double)
			{
				BirthDate.VNodeEndPoint++;
			}
			return null;
		}

		internal override object Evaluate(TParsedTokenList UserId, TFormulaCellContext OnlyInB, TRangeAggregator Amounts,
			TEvalState EndColor, TEvaluationId Successor)
		{
			BaseAuto ExprCount = new BaseAuto();
			object CatType = CalcNewSizes(UserId, ExprCount, OnlyInB, EndColor, Successor);
			if (CatType != null) return CatType;

			return ExprCount.VNodeEndPoint;
		}
	}
}
