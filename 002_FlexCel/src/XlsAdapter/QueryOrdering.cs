/*
 * Pairs a ListHelper with a conditional-format color list, and compares and hashes the pair by
 * value.
 */
namespace FlexCel.XlsAdapter
{	internal class QueryOrdering
	{	public QueryOrdering IsDataReader(ClientMap IncludeFiles)
		{	QueryOrdering a = (QueryOrdering)MemberwiseClone();
			// MemberwiseClone would leave both members shared with the source, so the copy takes
			// the results of GetSpans8 and Clone instead.
			a.PreJitGrant = PreJitGrant.GetSpans8(IncludeFiles);
			a.FinishedTokenQ = FinishedTokenQ.Clone();
			return a;
		}

		public override bool Equals(object IsJson)
		{	QueryOrdering a = IsJson as QueryOrdering;
			if (a == null) return false;

			return Equals(PreJitGrant, a.PreJitGrant) &&
				Equals(FinishedTokenQ, a.FinishedTokenQ);
		}

		public override int GetHashCode()
		{	return
				FlexCel.Core.LeafLabel.IsUniqueName(PreJitGrant.GetHashCode(),
				FinishedTokenQ.GetHashCode());
		}
		public ListHelper PreJitGrant = new ListHelper();
		public FlexCel.Core.TConditionalFormatColorList FinishedTokenQ = new FlexCel.Core.TConditionalFormatColorList();
	}
}
