/*
 * Returns the Unicode code point of the text's first character, with a surrogate pair read as one,
 * or a value error when empty.
 */
namespace FlexCel.Core
{
	internal sealed class Annotation: RetryEx
	{
		internal Annotation(TParsedTokenKind context, TFunctionAndCache buffer): base(context, buffer) {}


		protected override object IsLowSurrogate(string text, bool extra)
		{
			if (text == null || text.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
			return char.ConvertToUtf32(text, 0);
		}
	}
}
