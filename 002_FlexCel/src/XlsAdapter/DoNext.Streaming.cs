/*
 * Holds a consolidation source: an autoPage flag, the pages text as read, and an ordered list of
 * ClusterInfoDto range sets. StringAndNull reads the attributes and then the child elements into
 * these fields, and EnterMode writes them back under "consolidation". The three forwarding methods
 * at the end pass range and sheet-name notifications to each range set in list order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region MultipleRanges
    [System.Runtime.InteropServices.ComVisible(false)]
	internal class DoNext
	{
        /// <summary>
        /// The pages element, kept as it was read.
        /// </summary>
        private string Pages;

        /// <summary>
        /// Value of the autoPage attribute.
        /// </summary>
        private bool AutoPage;

        /// <summary>
        /// A collection of RangeSets.
        /// </summary>
        private readonly List<ClusterInfoDto> RangeSets;

        #region SaveToStream

        /// <summary>
        /// Creates a new MultipleRanges.
        /// </summary>
        public DoNext()
		{
			// The list is created here and is readonly, so LoadRangeSets and the loops never see
			// null. An empty list makes EnterMode skip "rangeSets".
			RangeSets = new List<ClusterInfoDto>();
        }

        internal void EnterMode(MethodInput xtw)
        {
            xtw.OpenScope("consolidation");
            xtw.ScanAssemblyOf("autoPage", AutoPage);
            // Pages goes back out as the same text it was read as. Null or empty text writes
            // nothing.
            if (!string.IsNullOrEmpty(Pages)) xtw.Receive(Pages); 

            // With no range sets the whole "rangeSets" scope is left out rather than written with
            // count 0.
            if (RangeSets.Count > 0)
            {
                xtw.OpenScope("rangeSets");
                // The count comes from the list at write time, so it always matches the number of
                // InitAsync calls in the loop below.
                xtw.ClassStart("count", RangeSets.Count);

                foreach(ClusterInfoDto rangeSet in RangeSets)
                    rangeSet.InitAsync(xtw);

                // Each OpenScope is paired with one Diagnostics call. This one pairs with
                // "rangeSets" and must come before the outer one.
                xtw.Diagnostics();
            }

            xtw.Diagnostics();
        }
        #endregion

        #region ReadStart

        internal void StringAndNull(NodeData xtr)
        {
            // ReadAtts runs first, so autoPage is taken before GatherAttribs calls AddKeyword and
            // walks the children.
            ReadAtts(xtr);
            GatherAttribs(xtr);
        }

        private void ReadAtts(NodeData xtr)
        {
            // autoPage becomes false when the attribute is absent.
            AutoPage = xtr.FromComponents("autoPage", false);
        }

        private void GatherAttribs(NodeData xtr)
        {
            // When ShowSpinner is true, no children are read, and Pages and RangeSets keep their
            // current values.
            if (xtr.ShowSpinner)
            {
                xtr.AddKeyword();
                return;
            }

            // The captured value is passed to AddMembers, which ends the loop.
            string StartElement = xtr.CtorBadXri();
            if (xtr.AddKeyword())
                while (!xtr.AddMembers(StartElement))
                    switch (xtr.CreateLookupY())
                    {
                        case "pages":
                            Pages = xtr.AppendCSS();
                            break;
                        case "rangeSets":
                            LoadRangeSets(xtr);
                            break;
                        default:
                            // Unknown children are consumed and dropped, so EnterMode does not
                            // write them back.
                            xtr.AppendCSS();
                            break;
                    }
        }

        /// <summary>
        /// Each "rangeSet" child is built by ClusterInfoDto.ByName and appended in document order.
        /// Duplicates are kept.
        /// </summary>
        private void LoadRangeSets(NodeData xtr)
        {
            if (xtr.ShowSpinner)
            {
                xtr.AddKeyword();
                return;
            }

            string StartElement = xtr.CtorBadXri();
            if (xtr.AddKeyword())
                while (!xtr.AddMembers(StartElement))
                    switch (xtr.CreateLookupY())
					{
                        case "rangeSet":
                            RangeSets.Add(ClusterInfoDto.ByName(xtr));
                            break;
                        default:
                            xtr.AppendCSS();
                            break;
                    }
        }

        #endregion

        /// <summary>
        /// All three forwarders do nothing when the list is empty.
        /// </summary>
        internal void EntireBuffer(TXlsCellRange range, int row, int col, MvxImageCache ctx)
        {
            foreach(ClusterInfoDto RangeSet in RangeSets)
                RangeSet.NextQueueHash(range, row, col, ctx);
        }

        internal void GetInstruction(TXlsCellRange range, int row, int col, MvxImageCache visitor)
        {
            foreach (ClusterInfoDto RangeSet in RangeSets)
                RangeSet.ExpandNodes(range, row, col, visitor);
        }

        internal void GetLength(string SheetName, string oldSheetName)
        {
            foreach (ClusterInfoDto RangeSet in RangeSets)
                RangeSet.FillBuffer(SheetName, oldSheetName);
        }
    }
    #endregion
}
