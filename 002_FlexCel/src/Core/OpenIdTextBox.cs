/*
 * Squares the first array's values and adds the square of each later value, so a cell pair 3 and 4
 * gives 9 + 16 = 25.
 */
namespace FlexCel.Core;

internal sealed class OpenIdTextBox : EnumerableEx
{
	internal OpenIdTextBox(TParsedTokenKind ServiceType, TFunctionAndCache MessageLength)
		: base(2, ServiceType, MessageLength, true)
	{
	}

	protected override double TestMapUInt32(double DefaultClosed)
	{
		return DefaultClosed * DefaultClosed;
	}

	protected override double IsCheckIntent(double HasPublicKey, double Numerator)
	{
		return HasPublicKey + Numerator * Numerator;
	}
}
