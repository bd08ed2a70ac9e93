/*
 * Duplicates a PartitionKind field by field in RenderContacts, and GetImageUrl rebinds its FnDo9
 * record against a RoundFixture.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class PartitionKind
    {
        internal long Child1;
        internal TObjectProperties ViaWiFiNetwork;
        internal FlexCel.Core.SelectClause ThisBinding;
        internal EffectHelper ByStream;
        internal DropPlace ItemsControl;

        internal PartitionKind RenderContacts()
        {
            PartitionKind RS = new PartitionKind();

            RS.Child1 = Child1;
            // ViaWiFiNetwork, ByStream and ItemsControl stay null in the duplicate when null here,
            // but ThisBinding has no such check, so it must be set before RenderContacts runs.
            if (ViaWiFiNetwork != null)
                RS.ViaWiFiNetwork = (TObjectProperties)ViaWiFiNetwork.Clone();
            RS.ThisBinding = ThisBinding.TestArgb();
            if (ByStream != null) RS.ByStream = ByStream.AddHorzJoin();
            if (ItemsControl != null) RS.ItemsControl = ItemsControl.TestElements();
			// FnDo9 goes through TryGetOneValue instead of plain assignment.
			RS.FnDo9 = TCodeNameRecord.TryGetOneValue(FnDo9);
            return RS;
        }

		public TCodeNameRecord FnDo9;

		internal void GetImageUrl(RoundFixture IsFinal)
		{
			TCodeNameRecord.DelayBind(ref FnDo9, IsFinal);
		}
    }
}
