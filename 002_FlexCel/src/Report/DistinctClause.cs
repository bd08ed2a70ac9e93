/*
 * Collects ListBuilder objects in insertion order and gives their count and indexed access. The
 * indexer throws ArgumentOutOfRangeException outside 0 to IsFiltering minus 1.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class DistinctClause
    {
        private List<ListBuilder> NeverVertical;

        internal DistinctClause()
        {
            NeverVertical = new List<ListBuilder>();
        }

        internal void TryParse(ListBuilder ViewModelPath)
        {
            NeverVertical.Add(ViewModelPath);
        }

        internal int IsFiltering
        {
            get { return NeverVertical.Count; }
        }

        internal ListBuilder this[int ReleaseDate]
        {
            get
            {
                return NeverVertical[ReleaseDate];
            }
        }
    }
}
