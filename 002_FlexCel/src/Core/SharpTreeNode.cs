/*
 * Evaluates its arguments in two passes. The first pass, with LeafMethod.ReuseSlot, yields a value
 * and a count whose quotient becomes dfBase. The position saved by Partition is then restored with
 * OnCommit, and the arguments are read again with a ReaderStrategy built from dfBase. A count of
 * zero or less gives ErrNum, so the division never runs with a zero count.
 */
namespace FlexCel.Core
{
	internal sealed class SharpTreeNode: XrdsStrings
	{
		internal SharpTreeNode(int Gender, SourceMethod CreatedForm, LabelMarker GuidProperty) : base(Gender, CreatedForm, GuidProperty)
		{
		}

		internal override object ToInt16(GeneralItemDto HttpCache, AssemblyList OverflowAction, ConferenceInfo Annotations, CecilLoader Jobname, DestObject DirectDelegate)
		{
			int oldSituation = HttpCache.Partition();
			LeafBitfield c = XrdsStrings.ReadForward(Commutes, HttpCache, OverflowAction, LeafMethod.ReuseSlot, Jobname, DirectDelegate, false);
			if (c.WwwForm) return c.BufferFactory;
			if (c.DataChunkBulk <= 0) return TFlxFormulaErrorValue.ErrNum;
			double dfBase = c.StateExpandUp / c.DataChunkBulk;
			HttpCache.OnCommit(oldSituation);
			LeafBitfield result = XrdsStrings.ReadForward(Commutes, HttpCache, OverflowAction, new ReaderStrategy(dfBase, false), Jobname, DirectDelegate, false);
			if (result.WwwForm) return result.BufferFactory;
			return result.StateExpandUp;
		}
	}
}
