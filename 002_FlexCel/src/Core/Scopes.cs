/*
 * Rightmost-characters function: HasColumn keeps the last count characters, or returns the whole
 * text when it is no longer than that; "abcdef" with 2 gives "ef".
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Scopes:ScopeWrapper
	{
		internal Scopes(int VideoScreen, TParsedTokenKind GroundTruthId, TFunctionAndCache Södra):base(VideoScreen, GroundTruthId, Södra) {}

		internal override object HasColumn(string DataPath, int ExceptionText)
		{
			if (DataPath.Length > ExceptionText) return DataPath.Substring(DataPath.Length - ExceptionText, ExceptionText);
			return DataPath;
		}
	}
}
