/*
 * Reads the legend, legend-entry and data-table elements of a chart part, and maps two val
 * attributes to enum values. The element readers share one pattern. Each clears its result and
 * returns early after CreateFrom when Origin is set. Otherwise it remembers the element's token,
 * enters the element, and switches on each child's name until UpdateTab(token) returns true.
 * Unknown children are skipped with XmlAndJson, and extLst children are kept whole as
 * TKeptXmlElement. ShouldFlatten gathers legendEntry children through MiLightBlue and
 * GetDoubleValue, then stores them as an array.
 */
using System.Collections.Generic;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using FlexCel.Core;
using Thread2 = FlexCel.XlsAdapter.TXlsxChartSpace;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxChartReader
    {
        #region Parse
        /// <summary>
        /// Reads one data-table element into a new TChartDataTable; stays null when the element is
        /// empty or cannot be entered, so callers must handle a null result.
        /// </summary>
        private void GetChildren(out TChartDataTable returnValue)
        {
            // The result is set first so each early return leaves null. A result object only
            // exists once CreateFrom has succeeded.
            returnValue = null;
            if (dataReader.Origin) {dataReader.CreateFrom(); return;}

            string tabElement = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;

            returnValue = new TChartDataTable();

            while (!dataReader.UpdateTab(tabElement))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "showHorzBorder":
                        // Each show flag is read through EntireBuffer, the same call the legend
                        // uses for overlay and a legend entry uses for delete.
                        returnValue.ShowHorzBorder = (EntireBuffer());
                        break;
                    case "showVertBorder":
                        returnValue.ShowVertBorder = (EntireBuffer());
                        break;
                    case "showOutline":
                        returnValue.ShowOutline = (EntireBuffer());
                        break;
                    case "showKeys":
                        returnValue.ShowKeys = (EntireBuffer());
                        break;
                    case "spPr":
                        TestSparse(out returnValue.ShapeProperties);
                        break;
                    case "txPr":
                        HashPublicKey(out returnValue.TextProperties);
                        break;
                    case "extLst":
                        // The element is kept whole on the data table rather than parsed.
                        returnValue.Announce(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }

        private void ShouldFlatten(out SeatUpdated returnValue)
        {
            returnValue = null;
            if (dataReader.Origin) {dataReader.CreateFrom(); return;}

            string tabElement = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;

            returnValue = new SeatUpdated();
            // Entries are gathered in a list first because their count is not known until the loop
            // ends.
            List<TXlsxLegendEntry> legendEntryArray = new List<TXlsxLegendEntry>();
            while (!dataReader.UpdateTab(tabElement))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "legendPos":
                        returnValue.Position = (AddCandidates());
                        break;
                    case "legendEntry":
                        MiLightBlue(legendEntryArray);
                        break;
                    case "layout":
                        ValidateChange(out returnValue.Layout);
                        break;
                    case "overlay":
                        returnValue.Overlay = (EntireBuffer());
                        break;
                    case "spPr":
                        TestSparse(out returnValue.ShapeProperties);
                        break;
                    case "txPr":
                        HashPublicKey(out returnValue.TextProperties);
                        break;
                    case "extLst":
                        returnValue.ShowEmailList(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
            // Entries is only assigned when at least one legendEntry was read, so a legend without
            // any leaves Entries at its initial value.
            if (legendEntryArray.Count > 0) returnValue.Entries = legendEntryArray.ToArray();
        }

        private void MiLightBlue(List<TXlsxLegendEntry> returnValue)
        {
            // GetDoubleValue can give null when Origin is set or the element is not entered. That
            // null is still added, so Entries may hold null items.
            GetDoubleValue(out TXlsxLegendEntry legendEntry);
            returnValue.Add(legendEntry);
        }

        private TChartLegendPos AddCandidates()
        {
            string val = dataReader.GetAttribute("val");
            // The val attribute is read before AsJEnumerable is called on the reader; MoveItem
            // follows the same order.
            dataReader.AsJEnumerable();

            // Example: val "tr" gives Corner. A missing attribute or any unlisted code falls to
            // the default, Right, the same result as "r".
            switch (val)
            {
                case "b":
                    return TChartLegendPos.Bottom;
                case "tr":
                    return TChartLegendPos.Corner;
                case "l":
                    return TChartLegendPos.Left;
                case "r":
                    return TChartLegendPos.Right;
                case "t":
                    return TChartLegendPos.Top;
                default:
                    return TChartLegendPos.Right;
            }
        }

        private void GetDoubleValue(out TXlsxLegendEntry returnValue)
        {
            returnValue = null;
            if (dataReader.Origin) {dataReader.CreateFrom(); return;}

            string tabElement = dataReader.PopToken();
            if (!dataReader.CreateFrom()) return;

            returnValue = new TXlsxLegendEntry();
            while (!dataReader.UpdateTab(tabElement))
            {
                switch (dataReader.OpenIdSelector())
                {
                    case "idx":
                        returnValue.DataTruncation = LongStringTest();
                        break;
                    case "delete":
                        returnValue.NotSupportedAction = (EntireBuffer());
                        break;
                    case "txPr":
                        // Text properties go into VInfo.ReadTransfer, so VInfo has to exist on a
                        // new TXlsxLegendEntry before this case runs.
                        HashPublicKey(out returnValue.VInfo.ReadTransfer);
                        break;
                    case "extLst":
                        returnValue.JobAdded(new TKeptXmlElement(dataReader));
                        break;
                    default:
                        dataReader.XmlAndJson();
                        break;
                }
            }
        }

        private TPlotEmptyCells MoveItem()
        {
            string val = dataReader.GetAttribute("val");
            dataReader.AsJEnumerable();

            // "span" maps to Interpolated and "gap" to NotPlotted. "zero", a missing val and any
            // other value all map to Zero.
            switch (val)
            {
                case "span":
                    return TPlotEmptyCells.Interpolated;
                case "gap":
                    return TPlotEmptyCells.NotPlotted;
                case "zero":
                    return TPlotEmptyCells.Zero;
                default:
                    return TPlotEmptyCells.Zero;
            }
        }
        #endregion
    }
}
