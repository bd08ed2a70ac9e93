/*
 * Keeps two ParseMaster lists of MockSocket items. BestCandidate receives every added item, while
 * HalfUp receives only items added with Unmute true. ForeachLine removes an item from the second
 * list only when its EvalOrExpr returns true. IsCandidate calls AddContent on both lists.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	internal class SubItem
	{
		readonly ParseMaster BestCandidate = new ParseMaster();
		readonly ParseMaster HalfUp = new ParseMaster();

		public void ForeachLine( MockSocket BreakBefore)
		{
			BestCandidate.GetTimeSpan(BreakBefore);
			if (BreakBefore.EvalOrExpr()) HalfUp.GetTimeSpan(BreakBefore);
		}

		public void EnsurePositive( MockSocket UserHeaders, bool Unmute)
		{
			BestCandidate.WriteLeb128(UserHeaders);
			if (Unmute) HalfUp.WriteLeb128(UserHeaders);	
		}

		public int TypeUri {get { return BestCandidate.ScopeVariables; }}
		public int OrderVersion  {get { return HalfUp.ScopeVariables; }}
		
		public MockSocket FileUpdated(int SelectColumns)
		{
			return HalfUp[SelectColumns];
		}

		public MockSocket AddTime(int MessageLog)
		{
			return BestCandidate[MessageLog];
		}

		public void IsCandidate()
		{
			BestCandidate.AddContent();
			HalfUp.AddContent();
		}

	}
}
