/*
 * Collects copies of format chunks and pins them to cells in batches. EmitSideEffect stores a
 * shallow copy of each chunk it receives. WrapWith binds only the copies added since its last call
 * to the given cell and then advances placedCount, so each stored copy is bound exactly once.
 */
using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ObjectIdTypes : IEnumerable<BsonChunk>
    {
        private readonly List<BsonChunk> items;
        /// <summary>
        /// Number of items at the front of the list that already have a cell. Items at or after
        /// this index are still waiting for WrapWith.
        /// </summary>
        private int placedCount;

        internal ObjectIdTypes()
        {
            this.items = new List<BsonChunk>();
            this.placedCount = 0;
        }

        internal void EmitSideEffect(BsonChunk item)
        {
            this.items.Add(item.WindowClosed());
        }

        internal void WrapWith(int row, int col)
        {
            int count = this.items.Count;
            // For example, with 3 items already placed and 2 added since, this binds items 3 and 4
            // and sets placedCount to 5.
            for (int i = this.placedCount; i < count; i = checked(i + 1))
            {
                this.items[i].BindSetMember(row, col);
            }
            this.placedCount = count;
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        #endregion
        #region IEnumerable<BsonChunk> Members

        IEnumerator<BsonChunk> IEnumerable<BsonChunk>.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        #endregion
    }
}
