/*
 * Keeps the relationships that TReportDataSet hands to each band it opens; backed by a List, so
 * insertion order holds and duplicates or nulls are accepted.
 */
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal sealed class TRelationshipList : IEnumerable<TRelationship>
    {
        readonly List<TRelationship> FItems;

        public TRelationshipList()
        {
            FItems = new List<TRelationship>();
        }

        #region IEnumerable<TRelationship> Members

        public void Clear()
        {
            FItems.Clear();
        }

        public void Add(TRelationship relationship)
        {
            FItems.Add(relationship);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
        /// </summary>
        public TRelationship this[int index] => FItems[index];

        public int Count => FItems.Count;

        /// <summary>
        /// Explicit implementations still let foreach walk the list; adding or clearing during a
        /// walk throws.
        /// </summary>
        IEnumerator<TRelationship> IEnumerable<TRelationship>.GetEnumerator()
        {
            return FItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return FItems.GetEnumerator();
        }

        #endregion
    }
}
