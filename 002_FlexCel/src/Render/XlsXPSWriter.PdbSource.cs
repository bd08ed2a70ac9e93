/*
 * Holds two index spans and clips the end of each to a count.
 */
using System;

#pragma warning disable 1591 //  Missing XML comment
namespace FlexCel.Render
{
	#region PdbSource
	internal class PdbSource
	{
		internal int BiPowersOfTen;
		internal int Forbidden;
		internal int MethodOpened;
		internal int InheritsFrom;

		internal PdbSource(int IsTryCast, int JsonEncode, int VerticalOffset, int DbConnection)
		{
			BiPowersOfTen = IsTryCast;
			Forbidden = JsonEncode;
			MethodOpened = VerticalOffset;
			InheritsFrom = DbConnection;
		}

		internal int AfterRollback(int IsCount)
		{
			return Math.Min(Forbidden, IsCount -1);
		}

		internal int TypeAttribute(int LastEventId)
		{
			return Math.Min(InheritsFrom, LastEventId -1);
		}

		/// <summary>
		/// Counts indexes from BiPowersOfTen to Forbidden after clipping to Mapped3-1; e.g. 2 and
		/// 10 with Mapped3 of 6 give max 5 and a count of 4, and a start past the clipped end gives
		/// 0.
		/// </summary>
		internal int IsEndStmtAhead(int Mapped3)
		{
			int max = AfterRollback(Mapped3);
			if (max >= BiPowersOfTen) return max - BiPowersOfTen + 1;
			return 0;
		}

		/// <summary>
		/// The same count for the span from MethodOpened to InheritsFrom.
		/// </summary>
		internal int ResumeJobs(int TestStreamName)
		{
			int max = TypeAttribute(TestStreamName);
			if (max >= MethodOpened) return max - MethodOpened + 1;
			return 0;
		}
	} 
	#endregion
}
