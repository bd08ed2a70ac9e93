using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class CommitsSample:MyEnum
	{
		internal CommitsSample(int CacheId, SortHelpers RowType, ArrayWrapper NextNumericFormat):base(CacheId, RowType, NextNumericFormat){}

		
		/// <summary>
		/// Keeps the first FailCounter characters. Shorter text is returned unchanged.
		/// </summary>
		internal override object  TestSerialize1(string LineTrackers, int FailCounter)
		{
			if (LineTrackers.Length > FailCounter) return LineTrackers.Substring(0, FailCounter);
			return LineTrackers;
		}
	}
}
