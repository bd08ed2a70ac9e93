using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/*
	 * This is a simplfied internal representation of chart markers.
	 */
	internal class FoldingMargin:ButtonMixin
	{
        /// <summary>
        /// Sheet whose marker table the ModifierTokens index points into; moved to the destination
        /// sheet after each copy.
        /// </summary>
        internal Model4 VerFEBuild;

        /// <summary>
        /// Creates a new MarkerFormat record with the given data.
        /// </summary>
        /// <param name="pocoClassName">BIFF8 data.</param>
        internal FoldingMargin(int task, byte[] pocoClassName, DebuggerObject registeredServices):base(task, pocoClassName, registeredServices)
		{
		}

        internal int InnerFormat
        {
            get { return GetThisValue(6); }
        }

        internal int ModifierTokens
        {
            get { return GetThisValue(8); }
            set { BuildTextMap(8, value); }
        }

        /// <summary>
        /// After cloning, the clone's marker index is rewritten to point into the destination
        /// sheet's marker table, and the clone then treats that sheet as its own.
        /// </summary>
        internal override ItemsSample TestBinary(OptionalOrder mode, CreateBug context)
        {
            FoldingMargin clonedChartFormat = (FoldingMargin)base.TestBinary(mode, context);
            Model4 chartStyles = context.WriteConcern;
            // When the context has no destination sheet, the marker is re-added to the defining
            // sheet itself.
            clonedChartFormat.ReadLines(VerFEBuild, chartStyles ?? VerFEBuild, context);
            clonedChartFormat.VerFEBuild = chartStyles ?? VerFEBuild;
            return clonedChartFormat;
        }

        private void ReadLines(Model4 definingSheet, Model4 destinationSheet, CreateBug context)
        {
            int markerIndex = ModifierTokens;
            // Stored index 4 maps to slot 0 and anything above 4 shifts down by one, so stored 5
            // becomes slot 4 and stored 6 becomes slot 5.
            if (markerIndex == 4) markerIndex = 0;
            if (markerIndex > 4) markerIndex--;
            // Indexes outside the defining sheet's table fall back to slot 0 rather than failing.
            if (markerIndex < 0 || markerIndex >= definingSheet.IsUnique.RestCMD) markerIndex = 0; //This might cause a loss of data. If all markers are destroyed, and a new marker is put here, info will be lost.
            UintParser om = (UintParser)ItemsSample.CreateMatch(definingSheet.IsUnique[markerIndex], context);
            // The copy is added unexpanded before it goes into the destination table.
            om.ExpandedButton = false;
            
            // SaveList returns the index the copy got in the destination table, which becomes the
            // new stored value.
            ModifierTokens = destinationSheet.IsUnique.SaveList(om);
            // The source entry records where its copy landed.
            definingSheet.IsUnique[markerIndex].HasAggregate = ModifierTokens;

        }
	}
}
