/*
 * Fixes the IntConstant base's last two settings to 1 and false.
 */
namespace FlexCel.Core
{
	internal sealed class MessagePart: IntConstant
	{
		internal MessagePart(int OptionalValue, TParsedTokenKind Postpend, TFunctionAndCache CascadeMode):
			base(OptionalValue, Postpend, CascadeMode, 1, false)
		{
		}
	}
}
