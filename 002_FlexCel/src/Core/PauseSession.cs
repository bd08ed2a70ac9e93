/*
 * Returns the first byte of the text as encoded by EncodingHelper.GetEncoding(0), as a byte value
 * rather than a double; null or empty text gives #VALUE!.
 */
using System.Text;
using FlexCel.Core;


namespace FlexCel.Core
{
	internal sealed class PauseSession:WCount
	{
		internal PauseSession(TParsedTokenKind MM, TFunctionAndCache Eul):base(MM, Eul){}
		
		protected override object ParseScript(string ParamName, bool Angle)
		{
			if (ParamName == null || ParamName.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
			return EncodingHelper.GetEncoding(0).GetBytes(ParamName)[0];
		}
	}
}
