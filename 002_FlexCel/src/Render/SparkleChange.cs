/*
 * Groups data labels by series or by chart options entry. The constructor first files each chart
 * options' default label under key (-1, chart index), with point and series indexes reset to -1.
 * It then files every label linked to DataLabel under (series index, -1). SetIndexSize serves
 * series lookups, falling back to a chart-level group that it re-targets to the series and caches.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class SparkleChange : Dictionary<InvertType, FloorFunction>
    {
        internal SparkleChange(TDataLabel[] Median, TChartOptions[] IsMono)
        {
            for (int i = 0; i < IsMono.Length; i++)
            {
                if (IsMono[i].DefaultLabel != null)
                {
                    IsMono[i].DefaultLabel.DataPointIndex = -1;
                    IsMono[i].DefaultLabel.SeriesIndex = -1;

                    ReadNull(-1, new DockGroupType(TUIRectangle.Empty, IsMono[i].DefaultLabel, 0, false, null), i);

                }
            }
            foreach (TDataLabel dlb in Median)
            {
                if (dlb.LinkedTo != TLinkOption.DataLabel) continue;
                ReadNull(dlb.SeriesIndex, new DockGroupType(TUIRectangle.Empty, dlb, 0, false, null), -1);
            }
        }

        /// <summary>
        /// Reuses the group SetIndexSize finds, else creates one under this key, then passes the
        /// label's DataPointIndex with the entry to WriteIntFixed.
        /// </summary>
        private void ReadNull(int DefaultMessage, DockGroupType FilteredItems, int Reputation)
        {
            FloorFunction il = SetIndexSize(DefaultMessage, Reputation);
            if (il == null)
            {
                il = new FloorFunction();
                Add(new InvertType(DefaultMessage, Reputation), il);
            }
            il.WriteIntFixed(FilteredItems.StateInEquals.DataPointIndex, FilteredItems);
        }

        internal FloorFunction SetIndexSize(int HostName, int HasConstraints)
        {
            FloorFunction ReuseParent;
            if (TryGetValue(new InvertType(HostName, -1), out ReuseParent))
            {
                return ReuseParent;
            }

            // A series with no group of its own inherits the chart-level group. Each entry goes
            // through CreateRegex, its label gets this series index, and the new group is added
            // under the series key so later lookups hit the first branch.
            if (TryGetValue(new InvertType(-1, HasConstraints), out ReuseParent) && ReuseParent != null)
            {
                FloorFunction Ret = new FloorFunction();
                foreach (int nn in ReuseParent.Keys)
                {
                    DockGroupType Cp = ReuseParent[nn].CreateRegex();
                    if (Cp.StateInEquals != null)
                    {
                        Cp.StateInEquals.SeriesIndex = HostName;
                    }

                    Ret.WriteIntFixed(nn, Cp);
                }
                ReuseParent = Ret;
                Add(new InvertType(HostName, -1), ReuseParent);
                return ReuseParent;
            }

            return null;
        }

    }
}
