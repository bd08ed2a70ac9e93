/*
 * Returns the Unicode code point of the first character, reading a surrogate pair as one code
 * point; null or empty text gives #VALUE!.
 */
using FlexCel.Core;

namespace FlexCel.Core 
{
	internal sealed class DotChildC:WCount
	{
		internal DotChildC(TParsedTokenKind FullTypeId, TFunctionAndCache MissingId):base(FullTypeId, MissingId) {}
		
		protected override object ParseScript(string Threshold, bool Mirrored)
		{
			if (Threshold == null || Threshold.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
			return char.ConvertToUtf32(Threshold, 0);
		}
	}
}
