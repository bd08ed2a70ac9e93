/*
 * Multiplies matching cells across all arrays and requires identical shapes because Column is
 * false; cells 2, 3 and 4 give 24.
 */
namespace FlexCel.Core;

internal sealed class UserModel : EnumerableEx
{
	internal UserModel(int OldReference, TParsedTokenKind IsMissing, TFunctionAndCache DocType)
		: base(OldReference, IsMissing, DocType, false)
	{
	}

	protected override double TestMapUInt32(double ApprovedScope)
	{
		return ApprovedScope;
	}

	protected override double IsCheckIntent(double TextAlignment, double TimeAcquiring)
	{
		return TextAlignment * TimeAcquiring;
	}
}
