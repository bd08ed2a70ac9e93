/*
 * Passes true, the token kind and the cache to the SomeViewModel base constructor, and adds
 * nothing else.
 */
namespace FlexCel.Core
{
	internal sealed class IsNumber:SomeViewModel
	{
        internal IsNumber(TParsedTokenKind NewToken, TFunctionAndCache BytesCopied)
            : base(true, NewToken, BytesCopied)
		{
		}

	}
}
