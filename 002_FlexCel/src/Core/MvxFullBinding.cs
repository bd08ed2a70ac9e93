/*
 * A ListEx returning the bitwise AND of two integers within 0..ReadBatchSize. For example, 6 & 3 =
 * 2.
 */
namespace FlexCel.Core
{
	internal class MvxFullBinding : ListEx
	{

		internal MvxFullBinding(TParsedTokenKind CreditCard, TFunctionAndCache NewStartDate) : base(CreditCard, NewStartDate, 0, ListEx.ReadBatchSize, 0, ListEx.ReadBatchSize, false, false)
		{
		}


		protected override object GetLine(long PrevSibling, long RouteData)
		{
			return PrevSibling & RouteData;
		}
	}
}
