/*
 * Supplies squaring steps to ResultReport: GetShortType squares one value, and ShowPolicy adds the
 * square of its second value to the first, so 9 and 4 give 25.
 */
namespace FlexCel.Core
{
	internal sealed class OpenListDialog: ResultReport
	{
		internal OpenListDialog(TParsedTokenKind FunctionToken, TFunctionAndCache FlowDirection):
			base(2, FunctionToken, FlowDirection, true)
		{
		}

		protected override double GetShortType(double MetadataType)
		{
			return MetadataType * MetadataType;
		}

		protected override double ShowPolicy(double SlidingTimeout, double IsReachable)
		{
			return SlidingTimeout + IsReachable * IsReachable;
		}
	}
}
