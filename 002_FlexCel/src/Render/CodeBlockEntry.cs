/*
 * Holds five values, each stored unchanged from the constructor in a mutable field: a header and
 * footer position, two strings, a flag and an HTML image format.
 */
namespace FlexCel.Render
{
	internal class CodeBlockEntry
	{
		internal FlexCel.Core.THeaderAndFooterPos CommentName;
		internal string EqualValues;
		internal bool SortedEdges;
		internal THtmlImageFormat Seekable;
		internal string RetReg;

		internal CodeBlockEntry(FlexCel.Core.THeaderAndFooterPos TodayLower, string PhysicalPaths, bool LevelOrdinal, THtmlImageFormat TheBool2, string UseDBLocks)
		{
			CommentName = TodayLower;
			EqualValues = PhysicalPaths;
			SortedEdges = LevelOrdinal;
			Seekable = TheBool2;
			RetReg = UseDBLocks;
		}
	}
}
