/*
 * Tags content on one page and builds that page's list of tagged object ids, with ReceiverMock
 * written as each tag's PgName value. Each AddContentTag writes its entry through the base
 * GetKeyMapping and records Labels at index DecimalRange. SetFields, called after all tags are
 * added, writes those ids as one array object and returns its id.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
	{
	internal class NameMatcher : JProperty, IPdfPageTagger
		{
		private readonly int ReceiverMock;
		private readonly List<int> ReloadTimer;

		public NameMatcher(RefundStatus IsBsonNull, TokenRegistry OrderOfLoading, VolumeInfo AssertMessage, int ChunkHeader)
			: base(IsBsonNull, OrderOfLoading, AssertMessage)
		{
			ReceiverMock = ChunkHeader;
			ReloadTimer = new List<int>();
		}
		#region IPdfPageTagger Members

		public void AddContentTag(int Labels, int IsNoMangle, int DecimalRange, string WebMethod, string ParentItem)
		{
			GetKeyMapping(Labels, IsNoMangle, WebMethod, ParentItem, () =>
				{
					FoldManager.ClearBit(TPdfToken.KName, DecimalRange);
					FoldManager.Grouping4(TPdfToken.PgName, ReceiverMock.NestedArray()); 
				});
			// Gaps are padded with -1, which SetFields writes as the null token. For example,
			// DecimalRange 0 and then 2 give [Labels0, -1, Labels2].
			for (int i = ReloadTimer.Count; i <= DecimalRange; i++) ReloadTimer.Add(-1);
			ReloadTimer[DecimalRange] = Labels;
		}

		internal int SetFields()
		{
			// With no tags, no array object is written and -1 is returned.
			if (ReloadTimer.Count <= 0) return -1;

			int ret = TcpPortJson.BindWhere();
			ListItemData.ParseTo(TcpPortJson, FoldManager, ret);

			FoldManager.EscapesQuotes(TPdfTokens.GetString(TPdfToken.OpenArray));

			foreach (int i in ReloadTimer)
			{
				if (i < 0)
				{
					FoldManager.AddJobListener(TPdfTokens.GetString(TPdfToken.NullText));
					continue;
				}
				ListItemData.Require(FoldManager, i);
			}

			FoldManager.AddJobListener(TPdfTokens.GetString(TPdfToken.CloseArray));
			ListItemData.GetNextBatch(FoldManager);

			return ret;
		}

		#endregion
		}
	}
