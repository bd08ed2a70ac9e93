/*
 * Returns the text lowercased under the current culture's casing rules.
 */
namespace FlexCel.Core
{
	internal sealed class Unsafe: RetryEx
	{
		internal Unsafe(TParsedTokenKind context, TFunctionAndCache buffer):base(context, buffer){}

		protected override object IsLowSurrogate(string text, bool extra)
		{
			return text.ToLower();
		}
	}
}
