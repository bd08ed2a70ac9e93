/*
 * Returns the ASCII byte of the first character, with non-ASCII characters becoming 63, the
 * question mark, and empty text giving a value error.
 */
using System.Text;

namespace FlexCel.Core
{
	internal sealed class YamlParseUtil: RetryEx
	{
		internal YamlParseUtil(TParsedTokenKind context, TFunctionAndCache buffer): base(context, buffer) {}


		protected override object IsLowSurrogate(string text, bool extra)
		{
			if (text == null || text.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
			return Encoding.ASCII.GetBytes(text)[0];
		}
	}
}
