/*
 * Keeps the first array's values and folds each later value b into a as a*a + b*b - 2*a*b, so with
 * two arguments 5 and 2 give 9.
 */
namespace FlexCel.Core;

internal sealed class HeaderRequest : EnumerableEx
{
	internal HeaderRequest(TParsedTokenKind Int64Property, TFunctionAndCache RequestMessage)
		: base(2, Int64Property, RequestMessage, true)
	{
	}

	protected override double TestMapUInt32(double ShopContent)
	{
		return ShopContent;
	}

	protected override double IsCheckIntent(double Languages, double MyMessages)
	{
		return Languages * Languages + MyMessages * MyMessages - 2.0 * Languages * MyMessages;
	}
}
