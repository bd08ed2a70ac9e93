/*
 * Fixes the IntConstant base's last two settings to 1 and true.
 */
namespace FlexCel.Core
{
	internal sealed class BaseJob: IntConstant
	{
		internal BaseJob(int IsSpecialCss, TParsedTokenKind OffsetWidth, TFunctionAndCache SigningHost):
			base(IsSpecialCss, OffsetWidth, SigningHost, 1, true)
		{
		}
	}
}
