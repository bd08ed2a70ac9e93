/*
 * Leftmost-characters function: HasColumn keeps the first count characters, or returns the whole
 * text when it is no longer than that; "abcdef" with 3 gives "abc".
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class CommitsSample:ScopeWrapper
	{
		internal CommitsSample(int CacheId, TParsedTokenKind RowType, TFunctionAndCache NextNumericFormat):base(CacheId, RowType, NextNumericFormat){}

		
		internal override object  HasColumn(string LineTrackers, int FailCounter)
		{
			if (LineTrackers.Length > FailCounter) return LineTrackers.Substring(0, FailCounter);
			return LineTrackers;
		}
	}
}
