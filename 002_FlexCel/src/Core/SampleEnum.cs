/*
 * MemberIcon variant with divisor count minus one and CurrentLocale false.
 */
namespace FlexCel.Core;

internal sealed class SampleEnum : MemberIcon
{
	internal SampleEnum(int Tagline, TParsedTokenKind SendFailureIn, TFunctionAndCache BottomFrames)
		: base(Tagline, SendFailureIn, BottomFrames, 1, false)
	{
	}
}
