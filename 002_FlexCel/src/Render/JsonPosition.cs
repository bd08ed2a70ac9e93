/*
 * Maps a key pair to a collection of labels indexed by data point. The constructor registers the
 * default label of each chart options entry under the key (-1, options index), and each label
 * linked as a data label under the key (series index, -1). GetByLocalName looks up a series first.
 * If that fails, it falls back to the options-group defaults, copies them for that series and
 * caches the copy.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class JsonPosition : Dictionary<SspiPackage, LiHSimulation>
    {
        internal JsonPosition(TDataLabel[] CommitStamp, TChartOptions[] ContainerType)
        {
            for (int i = 0; i < ContainerType.Length; i++)
            {
                TDataLabel dl = ContainerType[i].DefaultLabel;
                if (dl == null) continue;
                // Marks the default label as tied to no point and no series, so GetTokenType files
                // it under point -1. This changes the label object held by the options.
                dl.DataPointIndex = -1;
                dl.SeriesIndex = -1;
                GetTokenType(-1, new ReadProcessor(TUIRectangle.Empty, dl, 0, false, null), i);
            }
            foreach (TDataLabel lbl in CommitStamp)
            {
                if (lbl.LinkedTo == TLinkOption.DataLabel)
                {
                    GetTokenType(lbl.SeriesIndex, new ReadProcessor(TUIRectangle.Empty, lbl, 0, false, null), -1);
                }
            }
        }

        private void GetTokenType(int RelSeqPos, ReadProcessor ConcreteType, int ImportsClauses)
        {
            // Reuses an existing collection, which may be a series copy built from group defaults,
            // before creating a new one.
            LiHSimulation labels = GetByLocalName(RelSeqPos, ImportsClauses);
            if (labels == null)
            {
                labels = new LiHSimulation();
                Add(new SspiPackage(RelSeqPos, ImportsClauses), labels);
            }

            labels.GetMethodSpec(ConcreteType.VirtualMethod.DataPointIndex, ConcreteType);
        }

        internal LiHSimulation GetByLocalName(int IsCapped, int Geometries)
        {
            LiHSimulation labels;
            if (TryGetValue(new SspiPackage(IsCapped, -1), out labels)) return labels;
            // Both lookups miss when neither a series entry nor a group entry exists, and the
            // method returns null.
            if (TryGetValue(new SspiPackage(-1, Geometries), out labels) && labels != null)
            {
                LiHSimulation filter = new LiHSimulation();
                foreach (int DataPoint in labels.Keys)
                {
                    // Clones each entry so that setting SeriesIndex changes the copy's label
                    // object and not the group's.
                    ReadProcessor VirtualMethod = labels[DataPoint].CollectTitle();
                    if (VirtualMethod.VirtualMethod != null)
                        VirtualMethod.VirtualMethod.SeriesIndex = IsCapped;
                    filter.GetMethodSpec(DataPoint, VirtualMethod);
                }
                labels = filter;
                // Caching means later calls for the same series return at the first TryGetValue
                // and do not clone again.
                Add(new SspiPackage(IsCapped, -1), labels);
                return labels;
            }
            return null;
        }
    }
}
